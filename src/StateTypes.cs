/// <summary>
/// State kinds between None at zero and Invalid as the last value.
/// </summary>
public enum StateTypes
{
    None,
    ConditionState,
    TimeState,
    ComposeState,
    Haluming,
    ReloadSoil,
    Invalid
}
