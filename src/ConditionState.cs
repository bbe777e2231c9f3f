/*
 * Base for states that complete after an allowed player action has been accepted a set number of
 * times. Activate offers availableAction through actionController and adds the remaining step
 * count to the tips statistics; each accepted action removes one step, and Deactivate withdraws
 * the action and the remainder. ApplyAction only proceeds when CanProceed holds, then counts,
 * sends success messages and events, and finishes once the counter reaches countOfTimesToComplete.
 * The flag and counter are saved with the scene.
 */
using System;
using Service;

public class ConditionState : AbstractState {

    private const string BOOL_IS_CONDITION_TRUE = "_isConditionTrue";
    private const string INT32_TIMES_COUNTER        = "_timesCounter";

    public bool skipAddingActionToPlayer = false;

    public AvailableAction availableAction;
    
    public ActionController actionController;

    protected bool _isConditionTrue;
    /// <summary>
    /// Derived states also change this counter, either directly or through timesCounter.
    /// </summary>
    public int _timesCounter;
    public int countOfTimesToComplete = 1;
    public bool resetTimeCounterOnActivate = true;

    public int timesCounter { get { return _timesCounter; } set { _timesCounter = value; } }
    
    /// <summary>
    /// Finishes without counting or firing the OnComplete game event; ChainState calls it when a
    /// chain completes.
    /// </summary>
    public void Complete(){
        _isConditionTrue = true;
        _done = true;

        _SendOnCompleteMessage();
        FireStateflowFinished(this);
    }

    protected override void _InitStateType(){
        if (stateType == StateTypes.None){
            stateType = StateTypes.ConditionState;
        }
    }
    
    public override void Activate() {
        if (isActive){
            return;
        }

        if (actionController != null){
            actionController.AddAvailablePlayerAction(availableAction, skipAddingActionToPlayer, this);
        }
        
        base.Activate();

        if (sharedData != null && sharedData.tipsController != null && sharedData.tipsController.model != null){
            sharedData.tipsController.model.SetValue(this, true);

            // The statistics stay balanced: with a target of 3 and a counter of 1, Activate adds
            // 2, one apply removes 1, and Deactivate then removes 3 - 2 = 1.
            sharedData.tipsController.model.AddStatistic(this, countOfTimesToComplete - _timesCounter);
        }
        
        // A counter already at its target finishes on activation, but a target of 0 does not
        // finish here.
        if (_timesCounter >= countOfTimesToComplete && countOfTimesToComplete != 0){
            _isConditionTrue = true;
            _done = true;

            FireStateflowFinished(this);
        }
    }

    public override void Deactivate(bool force) {
        if (!isActive && !force){
            return;
        }

        if (actionController != null){
            actionController.RemoveAvailablePlayerAction(availableAction, skipAddingActionToPlayer);
        }

        if (sharedData != null && sharedData.tipsController != null && sharedData.tipsController.model != null){
            sharedData.tipsController.model.SetValue(this, false);
            
            sharedData.tipsController.model.RemoveStatistic(this, countOfTimesToComplete - _timesCounter);
        }
        
       base.Deactivate(force);
    }
    
    public override bool ApplyAction(AvailableAction action, object[] args) {
        if (!CanProceed(action)){
           return false;
        }

        if (sharedData != null && sharedData.tipsController != null && sharedData.tipsController.model != null){
            // The step is removed before the counter rises, matching the remainder added on
            // Activate.
            sharedData.tipsController.model.RemoveStatistic(this, 1);
        }

        _timesCounter++;

        _SendOnActionSuccessfulMessage();
        FireApplyActionSuccessful(this, action);
        _FireGameEvent(GameEventThrow.ApplyActionSuccessful);
        
        // With the default target of 1, the first accepted action completes the state, and no
        // later action proceeds because CanProceed needs !done.
        if (_timesCounter >= countOfTimesToComplete){
            _isConditionTrue = true;
            _done = true;

            _SendOnCompleteMessage();
            _FireGameEvent(GameEventThrow.OnComplete);

            FireStateflowFinished(this);
        }
        
        return true;
    }

    public override void Reset(){
        base.Reset();
        _isConditionTrue = false;
        // With resetTimeCounterOnActivate false, Reset keeps progress and only clears the
        // condition flag.
        if (resetTimeCounterOnActivate){
            _timesCounter = 0;
        }
    }

    public override void BeforeApply(AvailableAction action, float duration){
        // The hooks match with SoftEquals, not with the Equals test used to accept an action.
        if (availableAction.SoftEquals(action)) {
            base.BeforeApply(action, duration);
        }
    }

    public override void AfterApply(AvailableAction action, float duration) {
        if (availableAction.SoftEquals(action)) {
            base.AfterApply(action, duration);
        }
    }

    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        _isConditionTrue = mementoComponent.GetFieldValue<bool>(BOOL_IS_CONDITION_TRUE);
        _timesCounter   = mementoComponent.GetFieldValue<int>(INT32_TIMES_COUNTER);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(BOOL_IS_CONDITION_TRUE, _isConditionTrue);
        mementoComponent.AddField(INT32_TIMES_COUNTER, _timesCounter);
    }

    protected void OnResetTimesCounter(){
        _timesCounter = 0;
    }

    /// <summary>
    /// Subclasses can override this to change which actions are accepted.
    /// </summary>
    protected virtual bool IsAllowedAction(AvailableAction action){
        return action.Equals(availableAction);
    }

    protected bool CanProceed(AvailableAction action){
        bool isRightCondition = true; // If needed - override proceed method
		// The comparison chain reduces to IsAllowedAction(action), so the result is true only for
		// an allowed action on a turned-on, active, unpaused state that is not done.
		return turnedOn && !done && isActive && !isPaused && IsAllowedAction(action) == isRightCondition == true;
    }
}
