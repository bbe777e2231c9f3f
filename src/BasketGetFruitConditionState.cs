/// <summary>
/// Once the base condition accepts an action, adds one to the times counter of every relied state
/// and returns the base result unchanged.
/// </summary>
public class BasketGetFruitConditionState : ConditionState {

    public ConditionState[] reliedStates;

    public override bool ApplyAction(AvailableAction action, object[] args){
        bool applyActionResult = base.ApplyAction(action, args);
        if (applyActionResult){
            foreach (ConditionState reliedState in reliedStates){
                reliedState.timesCounter += 1;
            }
        }

        return applyActionResult;
    }
}
