/*
 * Drives an object through an ordered array of AbstractState objects, one current state at a time.
 * Input calls (ApplyAction, ExecuteAction and the Before/After hooks) go to the current state.
 * When that state reports done, ChangeState moves along its nextState, to an alternative once its
 * completion limit is reached, or back from a water state to the state it interrupted. LateUpdate
 * also advances done states and plays animations after a delay. Each state's index must equal its
 * stateFlow position, which Awake and ComponentStageInit assign, because transitions look states
 * up by it.
 */
using System.Collections.Generic;
using Service;

public class StateManager : StateDispatcher
{
    private const string INT32_START_STATE_INDEX = "startStateIndex";
    private const string INT32_CURRENT_STATE_INDEX = "_currentStateIndex";

    public int currentStateIndex
    {
        get
        {
            return _currentStateIndex;
        }
    }

    public AbstractState currentState
    {
        get
        {
            return _currentState;
        }
    }
    
    public AbstractState[] stateFlow;

    public int startStateIndex = 0;

    public float timeBeforeChangeAnimaiton = 0f;

    public TimeState cachedRipeTimeState
    {
        get
        {
            return _cachedRipeTimeState;
        }
    }

    /// <summary>
    /// Computed by _RipeTime and cached per state index, so it is recomputed only when the current
    /// index differs from the last one computed.
    /// </summary>
    public float ripeTime
    {
        get
        {
            if (_currentStateIndex != _lastRipeTimeStateIndex)
            {
                _lastRipeTimeStateIndex = _currentStateIndex;
                _lastRipeTime = _RipeTime();
            }
            return _lastRipeTime;
        }
    }

    private int _lastRipeTimeStateIndex = -1;

    private AbstractState _currentState;

    private int _currentStateIndex = 0;

    private float _lastRipeTime = 0;

    private TimeState _cachedRipeTimeState = null;

    private float _timeCounter = 0f;

    /// <summary>
    /// On a non-infinite state whose completedCounter has reached completeLimit, the passed state
    /// is replaced by alternativeNextState, which is also written back as nextState. A non-null
    /// next state must belong to stateFlow with its index assigned, because the new current state
    /// is read back from stateFlow by that index.
    /// </summary>
    public void ChangeState(AbstractState nextState)
    {
        _timeCounter = 0f;
        StopAnimation();

        if (!_currentState.isInfinity && _currentState.completedCounter >= _currentState.completeLimit)
        {
            nextState = _currentState.nextState = _currentState.alternativeNextState;
        }

        if (nextState != null)
        {
            if (_currentState.resetCompletedCounter)
            {
                nextState.completedCounter = 0;
            }

            if (_currentState.decrementCompletedCounter)
            {
                nextState.completedCounter--;
            }

            // Moving to the same state restarts it in place: it is reset and observers are
            // notified, without deactivation or activation.
            if (nextState == _currentState)
            {
                _currentState.Reset();
                FireStateChanged(_currentState, nextState);
            }
            else
            {
                // A state left for a water state is not reset. When the water state later returns
                // through previousState, the interrupted state is reactivated without having been
                // reset.
                if (!nextState.isWater)
                {
                    _currentState.Reset();
                }
                _currentState.Deactivate(true);
                FireStateChanged(_currentState, nextState);
                _currentStateIndex = nextState.index;
                nextState.previousState = _currentState;
                nextState.previousAnimationName = _currentState.animationName;
                _currentState = stateFlow[_currentStateIndex];
                _currentState.Activate();
            }
        }
        else if (_currentState.isWater && _currentState.previousState != null)
        {
            // Reached with no next state while a water state has a previousState: control returns
            // there, and the water state's back-links are cleared.
            _currentState.Reset();
            nextState = _currentState.previousState;
            _currentState.previousState = null;
            _currentState.previousAnimationName = null;
            _currentState.Deactivate(true);
            FireStateChanged(_currentState, nextState);
            _currentStateIndex = nextState.index;
            _currentState = stateFlow[_currentStateIndex];
            _currentState.Activate();
        }
        else
        {
            // There is no next state and nowhere to return to, so the flow ends with a non-forced
            // deactivation reported through FireStateflowFinished.
            _currentState.Reset();
            _currentState.Deactivate(false);
            FireStateflowFinished(_currentState);
        }
    }

    /// <summary>
    /// Advances to the next array entry. At the last entry it passes null, which either returns
    /// from a water state or finishes the flow. ChangeState then sets the index again from the
    /// chosen state.
    /// </summary>
    public void ChangeState()
    {
        AbstractState nextState = null;
        if (_currentStateIndex < stateFlow.Length - 1)
        {
            nextState = stateFlow[_currentStateIndex += 1];
        }

        ChangeState(nextState);
    }

    public virtual void Activate()
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }
        // Resumes from _currentStateIndex, which Deactivate sets to 0, so activating after a
        // deactivation starts at stateFlow[0] rather than startStateIndex.
        _currentState = stateFlow[_currentStateIndex];
        _currentState.Activate();
    }

    public virtual void Deactivate(bool force)
    {
        if (_currentState != null)
        {
            _currentState.Deactivate(force);
        }

        _currentStateIndex = 0;
    }

    public bool ApplyAction(AvailableAction action, object[] args)
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return false;
        }

        // The result belongs to the state that handled the action, even when done triggers a
        // transition right after.
        bool result = _currentState.ApplyAction(action, args);

        if (_currentState.done)
        {
            ChangeState(_currentState.nextState);
        }

        return result;
    }

    public void BeforeApply(AvailableAction action, float duration)
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }
        _currentState.BeforeApply(action, duration);
    }

    public void BreakBeforeApply(AvailableAction action, float duration)
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }
        _currentState.BreakBeforeApply(action, duration);
    }

    public void AfterApply(AvailableAction action, float duration)
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }
        _currentState.AfterApply(action, duration);
    }

    public bool ExecuteAction(AvailableAction action)
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return false;
        }

        bool result = _currentState.ExecuteAction(action);
        
        if (_currentState.done)
        {
            ChangeState(_currentState.nextState);
        }

        return result;
    }

    private bool _Timer(float targetTime, float timeCounter)
    {
        if (timeCounter >= targetTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums durations along nextState links, from the current time state or a compose state's child
    /// time state, up to a RipeFruitReadyState. For example, a 10-second TimeState, then a
    /// ComposeState whose child lasts 5, then the ready state gives 15. The current state's full
    /// duration counts, not its remainder. It returns -1 with no time state, on a loop, on any
    /// other state type, or if the chain ends without a ready state.
    /// </summary>
    private float _RipeTime()
    {
        if (currentState == null)
        {
            return -1f;
        }

        _cachedRipeTimeState = null;
        
        if (currentState.stateType == StateTypes.TimeState)
        {
            _cachedRipeTimeState = currentState as TimeState;
        }
        else if (currentState.stateType == StateTypes.ComposeState)
        {
            if (currentState.extraStateType == ExtraStateTypes.RipeFruitReadyState)
            {
                return 0;
            }
            _cachedRipeTimeState = (currentState as ComposeState).childTimeState;
        }

        if (_cachedRipeTimeState == null)
        {
            return -1f;
        }
        var ripeTime = _cachedRipeTimeState.durationTime;
        var nextState = _cachedRipeTimeState.nextState;
        // Seeding the set with the starting states stops a nextState loop from running forever.
        var visitedStates = new HashSet<AbstractState> { currentState, _cachedRipeTimeState };

        while (nextState != null && nextState.extraStateType != ExtraStateTypes.RipeFruitReadyState)
        {
            if (!visitedStates.Add(nextState))
            {
                return -1f;
            }

            if (nextState.stateType == StateTypes.TimeState)
            {
                ripeTime += (nextState as TimeState).durationTime;
                nextState = nextState.nextState;
            }
            else if (nextState.stateType == StateTypes.ComposeState)
            {
                var nextTimeState = (nextState as ComposeState).childTimeState;
                if (nextTimeState == null)
                {
                    return -1f;
                }

                ripeTime += nextTimeState.durationTime;
                // Continues from the child time state's nextState, not the compose state's own.
                nextState = nextTimeState.nextState;
            }
            else
            {
                return -1f;
            }
        }

        if (nextState == null)
        {
            return -1;
        }

        return ripeTime;
    }

    /// <summary>
    /// Restores both indices and the current state reference without calling Activate.
    /// </summary>
    protected override void _OnLoadScene (MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);

        _currentStateIndex = mementoComponent.GetFieldValue<int>(INT32_CURRENT_STATE_INDEX);
        startStateIndex = mementoComponent.GetFieldValue<int>(INT32_START_STATE_INDEX);
        _currentState = stateFlow[_currentStateIndex];
    }

    protected override void _OnSaveScene (MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(INT32_CURRENT_STATE_INDEX, _currentStateIndex);
        mementoComponent.AddField(INT32_START_STATE_INDEX, startStateIndex);
    }

    protected override void Awake()
    {
        base.Awake();

        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }

        _currentStateIndex = startStateIndex;
        _currentState = stateFlow[_currentStateIndex];

        int i = 0;
        foreach (var abstractState in stateFlow)
        {
            abstractState.index = i++;
        }
    }

    void LateUpdate()
    {
        if (stateFlow == null || stateFlow.Length == 0)
        {
            return;
        }

        if (!_initedComponent)
        {
            return;
        }

        if (_currentState.done)
        {
            ChangeState(_currentState.nextState);
        }

        if (!_currentState.isActive)
        {
            return;
        }

        if (!isAllowedUpdate)
        {
            PauseAnimation();
            return;
        }

        // The frame that resumes after a pause only unpauses; animation selection waits for the
        // next frame.
        if (wasPaused)
        {
            UnpauseAnimation();
            return;
        }

        // Once the counter reaches the state's delay plus the manager's, such as 0.5 + 0.25 = 0.75
        // seconds, the state's own animation plays. Until then any previous state's animation
        // plays, and only that branch advances the counter.
        if (_Timer(_currentState.timeBeforeChangeAnimation + timeBeforeChangeAnimaiton, _timeCounter)
            && !string.IsNullOrEmpty(_currentState.animationName))
        {
            PlayAnimation(_currentState.animationName, false);
            return;
        }

        if (!string.IsNullOrEmpty(_currentState.previousAnimationName))
        {
            PlayAnimation(_currentState.previousAnimationName, false);
            _timeCounter += UnityEngine.Time.deltaTime;
            return;
        }
    }

    /// <summary>
    /// Same setup as Awake but without the empty-array guard, so stateFlow must be non-empty here.
    /// </summary>
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();

        _currentStateIndex = startStateIndex;
        _currentState = stateFlow[_currentStateIndex];

        int i = 0;
        foreach (var abstractState in stateFlow)
        {
            abstractState.index = i++; 
        }
    }
}
