/// <summary>
/// Resets progress to 0 of 10 before each apply, so a single apply never completes it.
/// </summary>
public class StubConditionState : ConditionState {

    public override bool ApplyAction(AvailableAction action, object[] args){
        _timesCounter = 0;
        countOfTimesToComplete = 10;
        return base.ApplyAction(action, args);
    }
}
