/*
 * Groups the states on its direct child objects into one state. _states holds this composite
 * first, then the children, and every loop skips the composite itself. Lifecycle calls are passed
 * to the turned-on children, and an action goes to the first turned-on child that accepts it. Each
 * child's finish is counted by ComposeStateflowFinishedHandler: Disjunction is done on the first
 * finish and Conjunction once all turned-on children have finished, and the finish itself is
 * reported from ApplyAction. The count of finished children is saved with the scene.
 */
using System.Collections.Generic;

public enum ComposeType {
    Conjunction,
	Disjunction
}

public class ComposeState : AbstractState { 
    private const string INT32_COMPLETED_STATES  = "_completedStates";

    /// <summary>
    /// Finds the TimeState child with the shortest durationTime, for example 3 among 5 and 3, and
    /// keeps it until Reset; with no TimeState child it scans again on every read. Needs _states to
    /// be built.
    /// </summary>
    public TimeState childTimeState {
        get {
            if (_cachedTimeState == null){
                TimeState newCachedTimeState = null;

                foreach (AbstractState childState in _states){
                    if (childState.stateType == StateTypes.TimeState){
                        newCachedTimeState = childState as TimeState;
                        if (_cachedTimeState == null || newCachedTimeState.durationTime < _cachedTimeState.durationTime){
                            _cachedTimeState = newCachedTimeState;
                        }
                    }
                }
            }

            return _cachedTimeState;
        }
    }

    public override AbstractState previousState {
        get {
            return base.previousState;
        }
        set {
            // Children share the composite's previous state, so a value set here reaches every
            // child.
            base.previousState = value;
            if (_states != null){
                foreach (AbstractState childState in _states){
                    if (childState != null && childState != this){
                        childState.previousState = value;
                    }
                }
            }
        }
    }

    public ComposeType composeType = ComposeType.Disjunction;
    protected AbstractState[] _states;
    protected int _completedStates;
    protected TimeState _cachedTimeState;

    public override string ToString(){
        // _states contains the composite once, so the array has one slot per child; the names are
        // joined with no separator.
        string[] stateNames = new string[_states.Length - 1];
        int i = 0;
        foreach (AbstractState state in _states){
            if (state != this){
                stateNames[i++] = state.ToString();
            }
        }

        return string.Join(string.Empty, stateNames);
    }

    protected override void _InitStateType(){
        if (stateType == StateTypes.None){
            stateType = StateTypes.ComposeState;
        }
    }

    public override void Pause(){
        // Only turned-on children are paused or resumed, and this happens before the composite
        // itself.
        foreach (AbstractState state in _states){
            if (state != this && state.turnedOn){
                state.Pause();
            }
        }

        base.Pause();
    }

    public override void Resume(){
        foreach (AbstractState state in _states){
            if (state != this && state.turnedOn){
                state.Resume();
            }
        }

        base.Resume();
    }

    public override void Activate() {
        if (isActive){
            return;
        }

        // Builds the child list lazily if Activate comes before _Start or LinkStageInit.
        if (_states == null){
            InitSubStates();
        }

        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.Activate();
                }
            }
        }

        base.Activate();

        // A composite that is already done reports its finish as soon as it is activated.
        if (_done){
            FireStateflowFinished(this);
        }
    }

    public override void Deactivate(bool force) {
        // force deactivates the children even when the composite is not active.
        if (!isActive && !force){
            return;
        }

        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.Deactivate(force);
                }
            }
        }

        base.Deactivate(force);
    }

    public override void Reset(){
        base.Reset();
        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.Reset();
                }
            }
        }

        // Clearing the cache makes childTimeState search again after the children change.
        _completedStates = 0;
        _cachedTimeState = null;
    }
    
    public override bool ApplyAction(AvailableAction action, object[] args) {
        bool isApplied = false;

        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    // At most one child takes an action; ParallelState offers it to all of them.
                    if (isApplied = state.ApplyAction(action, args)){
                        break;
                    }
                }
            }
        }
        
        if (isApplied){
            FireApplyActionSuccessful(this, action);
        }

        // Also reports a finish a child made outside ApplyAction (a timed child in Update).
        _ReportFinishOnce();
        
    	return isApplied;
    }
    
    public override void BeforeApply(AvailableAction action, float duration){
        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.BeforeApply(action, duration);
                }
            }
        }

        base.BeforeApply(action, duration);
    }

    public override void BreakBeforeApply(AvailableAction action, float duration){
        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.BreakBeforeApply(action, duration);
                }
            }
        }

        base.BreakBeforeApply(action, duration);
    }

    public override void AfterApply(AvailableAction action, float duration){
        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.turnedOn){
                    state.AfterApply(action, duration);
                }
            }
        }

        base.AfterApply(action, duration);
    }

    protected void InitSubStates(){
        if (_states == null){
            // GetComponentsInChildren also returns states on this object and on deeper descendants
            // and skips inactive objects; the parent check keeps direct children only and
            // subscribes each of them once.
            _states = GetComponentsInChildren<AbstractState>();
            List<AbstractState> stateList = new List<AbstractState>();
            stateList.Add(this);
            
            if (_states != null){
                foreach (AbstractState subState in _states){
                    if (subState.cachedTransform.parent == cachedTransform){
                        subState.onStateflowFinished += ComposeStateflowFinishedHandler;
                        stateList.Add(subState);
                    }
                }

                _states = stateList.ToArray();
            }
        }
    }

    protected override void _OnLoadScene(Service.MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        _completedStates    = mementoComponent.GetFieldValue<int>(INT32_COMPLETED_STATES);
    }

    protected override  void _OnSaveScene(Service.MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(INT32_COMPLETED_STATES, _completedStates);
    }

    /// <summary>
    /// Takes its next state from the child that finished last. Conjunction compares against
    /// the number of turned-on children.
    /// </summary>
    private void ComposeStateflowFinishedHandler(AbstractState lastState){
        _completedStates += 1;

        // The finishing child stays paused until the composite is done, at which point every
        // entry, this one included, is resumed.
        lastState.Pause();
        nextState = lastState.nextState;

        if (composeType == ComposeType.Disjunction){
            _done = true;

            foreach (AbstractState state in _states){
                state.Resume();
            }
        } else if (composeType == ComposeType.Conjunction && _completedStates >= _TurnedOnSubStateCount()){
            _done = true;

            foreach (AbstractState state in _states){
                state.Resume();
            }
        }
    }
    
    private int _TurnedOnSubStateCount(){
        int count = 0;
        foreach (AbstractState state in _states){
            if (state != this && state.turnedOn){
                count++;
            }
        }

        return count;
    }

    protected override void _Start() {
        base._Start();
        // The null check keeps the subscriptions made by InitSubStates to one per child when
        // _Start, LinkStageInit and Activate all run.
        if (_states == null){
            InitSubStates();
        }
    }

    protected override void _OnDestroy() {
        base._OnDestroy();
        // Unsubscribes from every child so that a destroyed composite receives no finish events.
        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this){
                    state.onStateflowFinished -= ComposeStateflowFinishedHandler;
                }
            }
        }
    }

    public override void LinkStageInit() {
        base.LinkStageInit();
        if (_states == null){
            InitSubStates();
        }
    }
}
