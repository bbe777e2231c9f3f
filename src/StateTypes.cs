public enum StateTypes
{
    None,
    ConditionState,
    TimeState,
    ComposeState
}
