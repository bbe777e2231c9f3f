/// <summary>
/// Extends a counted condition so that each action it accepts also edits other states: it raises or
/// lowers their times counters and completion targets, and it turns some of them on. Lowering never
/// goes below zero. When its own counter reaches the target, it finishes. The finish handler,
/// subscribed in _Start and HandlersStageInit, turns off turnedOffOnComplete and then turns on
/// turnedOnOnComplete.
/// </summary>
public class BasketConditionState : ConditionState {

    public ConditionState[] incTimesCounterStates;
    public ConditionState[] incCompleteCountStates;
    public ConditionState[] decTimesCounterStates;
    public ConditionState[] decCompleteCountStates;

    public AbstractState[] turnedOnOnComplete;
    public AbstractState[] turnedOffOnComplete;
    public AbstractState[] turnedOnOnApply;

    public override bool ApplyAction(AvailableAction action, object[] args){
        // The base call does the permission check and the increment of this state's own counter;
        // if it refuses, no other state is touched.
        bool applyActionResult = base.ApplyAction(action, args);
        if (!applyActionResult){
            return false;
        }

        // One loop walks three arrays with separate indices until the longest is exhausted,
        // guarding each index; with 2 increment entries, 0 decrement entries and 1 turn-on entry
        // it runs twice.
        for (int i = 0, dtc = 0, ton = 0; i < incTimesCounterStates.Length || dtc < decTimesCounterStates.Length
        	|| ton < turnedOnOnApply.Length; ++i, ++dtc, ++ton){
            if (i < incTimesCounterStates.Length){
                incTimesCounterStates[i].timesCounter += 1;
            }

            // A counter already at zero is left unchanged.
            if (dtc < decTimesCounterStates.Length && decTimesCounterStates[dtc].timesCounter > 0){
                decTimesCounterStates[dtc].timesCounter -= 1;
            }

            if (ton < turnedOnOnApply.Length){
                turnedOnOnApply[ton].turnedOn = true;
            }
        }

        for (int i = 0, j = 0; i < incCompleteCountStates.Length || j < decCompleteCountStates.Length; ++i, ++j){
            if (i < incCompleteCountStates.Length){
                incCompleteCountStates[i].countOfTimesToComplete += 1;
            }

            if (j < decCompleteCountStates.Length && decCompleteCountStates[j].countOfTimesToComplete > 0){
                decCompleteCountStates[j].countOfTimesToComplete -= 1;
            }
        }

        if  (sendOnActionSuccessfulMessage){
            _SendOnActionSuccessfulMessage();
        }

        // _timesCounter already includes the base increment, so with a target of 2 the second
        // accepted action finishes here.
        if (_timesCounter >= countOfTimesToComplete){
            _isConditionTrue = true;
            _done = true;

            _SendOnCompleteMessage();
            _FireGameEvent(GameEventThrow.OnComplete);

            FireStateflowFinished(this);
        }

        return true;
    }

    private void StateFlowFinishedHandler(AbstractState state){
        foreach (AbstractState turnedOff in turnedOffOnComplete){
            turnedOff.turnedOn = false;
        }

        foreach (AbstractState turnedOn in turnedOnOnComplete){
            turnedOn.turnedOn = true;
        }
    }

    protected override void _Start(){
        base._Start();
        onStateflowFinished += StateFlowFinishedHandler;
    }

    protected override void _OnDestroy(){
        onStateflowFinished -= StateFlowFinishedHandler;
        base._OnDestroy();
    }

    public override void HandlersStageInit(){
        base.HandlersStageInit();
        onStateflowFinished += StateFlowFinishedHandler;
    }
}
