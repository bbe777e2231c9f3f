/*
 * Base state component for a state flow: Activate marks the state active, chooses nextState from
 * completion and loop counters, plays an optional effect and raises game events and dispatcher
 * notifications, while Deactivate reverses this and releases any held looping effect. nextState is
 * recomputed on every Activate from _baseNextState, nextStateLoop, nextStatesAfterLoop or
 * alternativeNextState, so it reflects only the latest activation; ForceComplete redirects it to
 * nextStateAfterForceComplete. Per-frame work goes through the sealed Update into DoUpdate or
 * DoNoUpdate overrides, and counters and flags persist through the memento save and load hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using Service;

public class AbstractState : StateDispatcher, IStateManager, IState {
    /// <summary>
    /// Memento field keys; _OnSaveScene and _OnLoadScene must use the same key for each value to
    /// read back what was written.
    /// </summary>
    private const string INT32_COMPLETED_COUNTER = "_completedCounter";
    private const string BOOL_DONE = "_done";
    private const string BOOL_IS_PAUSED = "_isPaused";
    private const string BOOL_IS_ACTIVE = "_isActive";
    private const string BOOL_SEND_ON_COMPLETE_MESSAGE = "sendOnCompleteMessage";
    private const string STRING_MESSAGE = "message";
    private const string RECEIVER_OBJECT = "receiverObject";

    protected AbstractState _previousState;
    protected string _previousAnimationName;

    public EffectTypes onActivateEffect;
    public EffectTypes beforeApplyEffect;
    public EffectTypes afterApplyEffect;
    public Transform effectParent;
    public bool isInfinity = true;
    [HideInInspector]
    public StateTypes stateType;
    [HideInInspector]
    public ExtraStateTypes extraStateType;
    public AbstractState nextState;
    public AbstractState nextStateLoop;
    public AbstractState[] nextStatesAfterLoop;
    public AbstractState nextStateAfterForceComplete;
    public AbstractState nextStateWater;
    public int completeLimit;
    public bool loop;
    public int repeatLimit;
    public bool resetCompletedCounter;
    public bool decrementCompletedCounter;
    public AbstractState alternativeNextState;
    public float timeBeforeChangeAnimation;
    public string animationName;

    public bool isDryingYellow;
    public bool isDryingBrown;

    public bool isWater = false;

    protected int _loopCounter;
    protected int _nextAfterLoopIndex;
    protected int _completedCounter;
    /// <summary>
    /// Scene-configured successor, copied from nextState in Awake and ComponentStageInit; Activate
    /// overwrites nextState every time and falls back to this copy when no loop or limit rule
    /// applies.
    /// </summary>
    protected AbstractState _baseNextState;

    protected bool _done;
    private bool _finishReported;
    protected bool _isPaused;
    protected bool _isActive;

    public bool sendOnCompleteMessage;
    public GameObject receiverObject;
    public bool sendOnActionSuccessfulMessage;
    public GameObject actionSuccessfulReceiverObject;

    public bool fireGameEvent;
    public GameEvent[] gameEvents;

    public bool ignoreDataModelActivatedControl;
    protected List<TutorialTypes> acceptedTutorials;

    public string message = string.Empty;
    public string actionSuccessfulMessage = string.Empty;

    protected int _index;

    #region state stuff
    public int completedCounter {
        get {
            return _completedCounter;
        }
        set {
            _completedCounter = value;
            // Clamps at zero: assigning -3 stores 0, so a counter decremented past empty never
            // goes negative; repeatCounter clamps the same way.
            if (_completedCounter < 0) {
                _completedCounter = 0;
            }
        }
    }

    public int repeatCounter {
        get {
            return _loopCounter;
        }
        set {
            _loopCounter = value;
            if (_loopCounter < 0) {
                _loopCounter = 0;
            }
        }
    }

    public virtual AbstractState previousState {
        get {
            return _previousState;
        }
        set {
            _previousState = value;
        }
    }

    public virtual string previousAnimationName {
        get {
            return _previousAnimationName;
        }
        set {
            _previousAnimationName = value;
        }
    }
    #endregion

    protected bool _turnedOn = true;

    public bool done {
        get {
            return _done;
        }
        set {
            _done = value;
        }
    }

    public bool isPaused {
        get {
            return _isPaused;
        }
    }

    public bool isActive {
        get {
            return _isActive;
        }
    }

    public int index {
        get {
            return _index;
        }
        set {
            _index = value;
        }
    }

    public bool turnedOn {
        get {
            return _turnedOn;
        }
        set {
            // Turning off forces a deactivation and turning on runs a full Activate, so setting
            // true again on an active state still advances its counters.
            if (!value) {
                Deactivate(true);
            } else {
                Activate();
            }
            _turnedOn = value;
        }
    }

    public bool isDone {
        get {
            return done;
        }
    }

    public virtual void Activate() {
        _IsAllowedGameMode();

        _isActive = true;
        enabled = true;
        // Completion cap: with isInfinity false and completeLimit 3, the first three non-done
        // activations raise _completedCounter to 3, and the fourth switches nextState to
        // alternativeNextState and marks the state done.
        if (!isInfinity && _completedCounter >= completeLimit) {
            nextState = alternativeNextState;
            _done = true;
        } else {
            // A state that is already done keeps its current nextState and does not count the
            // activation.
            if (!_done) {
                if (loop && nextStateLoop != null) {
                    // With repeatLimit 2 and no Deactivate in between, activations one and two
                    // route to nextStateLoop with _loopCounter at 1 and 2; activation three takes
                    // nextStatesAfterLoop[_nextAfterLoopIndex] and resets the counter to 0.
                    if (_loopCounter < repeatLimit) {
                        _loopCounter++;
                        nextState = nextStateLoop;
                    } else {
                        if (nextStatesAfterLoop != null && nextStatesAfterLoop.Length > 0) {
                            nextState = nextStatesAfterLoop[_nextAfterLoopIndex];
                        } else {
                            nextState = _baseNextState;
                        }

                        // The after-loop index advances on each exit from the loop and wraps to 0
                        // past the array end, so successive loop exits cycle through
                        // nextStatesAfterLoop in order.
                        _nextAfterLoopIndex++;
                        _loopCounter = 0;
                        if (nextStatesAfterLoop != null && _nextAfterLoopIndex >= nextStatesAfterLoop.Length) {
                            _nextAfterLoopIndex = 0;
                        }
                    }
                } else {
                    nextState = _baseNextState;
                }

                _completedCounter++;
            }
        }

        // Records the drying flag on the current level's statistic; nothing in this class clears
        // it.
        if (isDryingYellow) {
            GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.dryingYellow = true;
        }

        if (onActivateEffect != EffectTypes.None && effectParent != null) {
            _PlayEffect(onActivateEffect, effectParent, -1f);
        }
        _FireGameEvent(GameEventThrow.OnActivate);
        FireStateActivate(this);
    }

    public virtual void Pause() {
        _isPaused = true;
        FireStatePaused(this);
    }

    public virtual void Resume() {
        _isPaused = false;
        FireStateResume(this);
    }

    public virtual void Reset() {
        _isPaused = false;
        _done = false;
        _finishReported = false;
    }

    public virtual void Deactivate(bool force) {
        _isActive = false;

        // A looping state that is not done also counts the deactivation, so an Activate/Deactivate
        // pair advances _loopCounter by two and reaches repeatLimit sooner than activations alone
        // would.
        if (loop && !done) {
            _loopCounter++;
        }
        // Only the held looping effect is stopped here; one-shot effects handed to the manager are
        // left to run.
        _ReleaseEffect();
        enabled = false;
        _FireGameEvent(GameEventThrow.OnDeactivate);
        FireStateDeactivate(this);
    }

    public virtual bool ApplyAction(AvailableAction action, object[] args) {
        return false;
    }

    public virtual void BeforeApply(AvailableAction action, float duration) {
        if (beforeApplyEffect != EffectTypes.None && effectParent != null) {
            _PlayEffect(beforeApplyEffect, effectParent, duration);
        }
        FireBeforeApplyAction(this, action);
    }

    public virtual void BreakBeforeApply(AvailableAction action, float duration) {
        FireBreakBeforeApplyAction(this, action);
    }

    public virtual void AfterApply(AvailableAction action, float duration) {
        if (afterApplyEffect != EffectTypes.None && effectParent != null) {
            _PlayEffect(afterApplyEffect, effectParent, duration);
        }
        FireAfterApplyAction(this, action);
    }

    public virtual void ForceComplete() {
        _done = true;
        // Bypasses the counters: nextState comes straight from nextStateAfterForceComplete, which
        // may be null, and completion is reported without consulting _finishReported.
        nextState = nextStateAfterForceComplete;
        _SendOnCompleteMessage();
        _FireGameEvent(GameEventThrow.OnComplete);
        FireStateflowFinished(this);
    }

    public virtual bool ExecuteAction(AvailableAction action) {
        return false;
    }

    public override string ToString() {
        return string.Empty;
    }

    protected TipsDefinition _tipsDefinition;
    protected TutorialController _tutorial;
    protected Effect _effect;

    /// <summary>
    /// Pass -1 for duration to keep the effect's own length. Only looping effects stay in _effect,
    /// in place of the loop held before; one-shot effects go to the manager and leave _effect alone.
    /// </summary>
    protected virtual void _PlayEffect(EffectTypes effectType, Transform parent, float duration) {
        var repeatedLoop = false;
        if (effectType == EffectTypes.Watering) {
            repeatedLoop = true;
        }
        Effect effect;
        if (GameService.instance.effectManager.GetEffect(effectType, parent, repeatedLoop, out effect)) {
            if (effectType == EffectTypes.Watering) {
                // Divides out the world scale, so a watering effect spawned at unit local scale
                // under a parent scaled by 2 gets local scale 0.5 and ends at world scale 1.
                effect.go.transform.localScale = new Vector3(1f / effect.go.transform.lossyScale.x, 1f / effect.go.transform.lossyScale.y, 1f / effect.go.transform.lossyScale.z);
            }
            if (effect.effectDescriptor.loop) {
                _ReleaseEffect();
                _effect = effect;
                _effect.Start();
            } else {
                if (duration != -1f) {
                    effect.duration = duration;
                }
                GameService.instance.effectManager.PlayControlledEffect(effect);
            }
        }
    }

    /// <summary>
    /// Stops the held looping effect, if any, and returns it to the manager.
    /// </summary>
    protected void _ReleaseEffect() {
        if (_effect != null) {
            _effect.Stop();
            GameService.instance.effectManager.ReleaseEffect(_effect);
            _effect = null;
        }
    }

    protected virtual void _InitStateType() {
        if (stateType == StateTypes.Invalid) {
            stateType = StateTypes.None;
        }
    }

    protected virtual void _InitExtraStateType() {
        if (extraStateType == ExtraStateTypes.Invalid) {
            extraStateType = ExtraStateTypes.None;
        }
    }

    #region for gameevents
    protected void _FireGameEvent(GameEventThrow gameEventThrow) {
        // Every entry whose gameEventThrow matches is dispatched, in array order; entries for
        // other triggers are skipped.
        foreach (var gameEvent in gameEvents) {
            if (gameEvent.gameEventThrow == gameEventThrow) {
                GameService.instance.gameProgress.eventDispatcher.FireEvent(gameEvent);
            }
        }
    }
    #endregion

    /// <summary>
    /// Reports a finish once, on the first call that finds the state done; Reset allows the next.
    /// </summary>
    protected void _ReportFinishOnce() {
        if (_done && !_finishReported){
            _finishReported = true;
            _SendOnCompleteMessage();
            FireStateflowFinished(this);
        }
    }

    protected void _SendOnCompleteMessage() {
        // Sends only when enabled, with a non-empty method name and a receiver; the receiver
        // passes itself as the argument, and DontRequireReceiver keeps a missing method from
        // raising an error.
        if (sendOnCompleteMessage &&
            message != null && message.Length > 0 &&
            receiverObject != null) {

            receiverObject.SendMessage(message, receiverObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void _SendOnActionSuccessfulMessage() {
        if (sendOnActionSuccessfulMessage &&
            actionSuccessfulMessage != null && actionSuccessfulMessage.Length > 0 &&
            actionSuccessfulReceiverObject != null) {

            actionSuccessfulReceiverObject.SendMessage(actionSuccessfulMessage, actionSuccessfulReceiverObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected virtual void DoUpdate() {
    }

    protected virtual void DoNoUpdate() {
    }

    // save load stuff
    #region save & load
    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        // Reads the same keys _OnSaveScene writes, after the base class restores its own fields.
        _completedCounter = mementoComponent.GetFieldValue<int>(INT32_COMPLETED_COUNTER);
        _done = mementoComponent.GetFieldValue<bool>(BOOL_DONE);
        _isPaused = mementoComponent.GetFieldValue<bool>(BOOL_IS_PAUSED);
        _isActive = mementoComponent.GetFieldValue<bool>(BOOL_IS_ACTIVE);

        sendOnCompleteMessage = mementoComponent.GetFieldValue<bool>(BOOL_SEND_ON_COMPLETE_MESSAGE);
        // The message and receiver link exist in the memento only when the saved flag was true, so
        // they are read only in that case; otherwise the scene's values stay.
        if (sendOnCompleteMessage) {
            message = mementoComponent.GetFieldValue<string>(STRING_MESSAGE);
            receiverObject = mementoComponent.GetLinkFieldValue(RECEIVER_OBJECT);
        }
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(INT32_COMPLETED_COUNTER, _completedCounter);
        mementoComponent.AddField(BOOL_DONE, _done);
        mementoComponent.AddField(BOOL_IS_PAUSED, _isPaused);
        mementoComponent.AddField(BOOL_IS_ACTIVE, _isActive);

        mementoComponent.AddField(BOOL_SEND_ON_COMPLETE_MESSAGE, sendOnCompleteMessage);
        if (sendOnCompleteMessage) {
            mementoComponent.AddField(STRING_MESSAGE, message);
            // receiverObject must carry a Savable component, since its uid is what gets stored as
            // the link.
            var receiverObjectStock = receiverObject.GetComponent<Savable>();
            mementoComponent.AddLink(RECEIVER_OBJECT, receiverObjectStock.uid);
        }
    }
    #endregion

    #region unity stuff
    protected override void Awake() {
        base.Awake();
        // Captured before any Activate rewrites nextState; ComponentStageInit captures it again.
        _baseNextState = nextState;

        _InitStateType();
        _InitExtraStateType();

        // Defaults the effect anchor to the parent of cachedTransform only when an activation
        // effect is configured.
        if (onActivateEffect != EffectTypes.None && effectParent == null) {
            effectParent = cachedTransform.parent;
        }
    }

    protected sealed override void Update() {
        base.Update();

        // Sealed so subclasses hook in through DoUpdate, which runs only while allowed, active,
        // unpaused and initialised; every other frame calls DoNoUpdate instead.
        if (isAllowedUpdate && isActive && !isPaused && _initedComponent) {
            DoUpdate();
        } else {
            DoNoUpdate();
        }
    }

    public override void ComponentStageInit() {
        base.ComponentStageInit();
        // Repeats the Awake setup for the component init stage, re-capturing nextState as the base
        // successor.
        _baseNextState = nextState;

        _InitStateType();
        _InitExtraStateType();

        if (onActivateEffect != EffectTypes.None && effectParent == null) {
            effectParent = cachedTransform.parent;
        }
    }
    #endregion

    #region IStateManager implementation
    /// <summary>
    /// This IStateManager overload is separate from the virtual two-argument ApplyAction and always
    /// returns false; the members below are likewise inert.
    /// </summary>
    public bool ApplyAction(AvailableAction action) {
        return false;
    }

    public void AfterUpdate() {
    }

    public void UpdateState() {
    }

    public AvailableAction availableAction {
        get {
            return null;
        }
    }

    public Transform ownerTransform {
        get {
            return cachedTransform;
        }
    }
    #endregion
}
