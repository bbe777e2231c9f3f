/// <summary>
/// A timed state that reports every action as applied without changing anything.
/// </summary>
internal class StartTimeState : TimeState {
    public override bool ApplyAction(AvailableAction action, object[] args){
        return true;
    }
}
