/// <summary>
/// Publishes state-machine notifications: activation, deactivation, pause, resume, state change,
/// end of the state flow, and four stages around applying an action. Each event is a private field
/// behind a public get/set property, so any code can subscribe, remove or replace handlers, while
/// only subclasses can raise them through the protected Fire methods. Every Fire method hands the
/// delegate, its arguments in an object array and its own name to the base class's _DispatchEvent.
/// </summary>
public class StateDispatcher: EventDispatcher
{
    /// <summary>
    /// Handler types with the same signature are still distinct delegate types, so a
    /// StateActivateHandler instance cannot be stored in onStateDeactivate without wrapping it in a
    /// new delegate.
    /// </summary>
    public delegate void StateActivateHandler(AbstractState state);
    public delegate void StateDeactivateHandler(AbstractState state);
    public delegate void StatePausedHandler(AbstractState state);
    public delegate void StateResumeHandler(AbstractState state);
    public delegate void StateChangedHandler(AbstractState prevState, AbstractState nextState);
    /// <summary>
    /// Gets only the last state of the flow.
    /// </summary>
    public delegate void StateflowFinishedHandler(AbstractState lastState);
    public delegate void BeforeApplyActionHandler(AbstractState state, AvailableAction action);
    public delegate void BreakBeforeApplyActionHandler(AbstractState state, AvailableAction action);
    public delegate void ApplyActionSuccessfulHandler(AbstractState state, AvailableAction action);
    public delegate void AfterApplyActionHandler(AbstractState state, AvailableAction action);

    /// <summary>
    /// Null until a handler is added.
    /// </summary>
    private event StateActivateHandler _onStateActivate;
    private event StateDeactivateHandler _onStateDeactivate;
    private event StatePausedHandler _onStatePaused;
    private event StateResumeHandler _onStateResume;
    /// <summary>
    /// Change handlers see both ends of a transition in one call.
    /// </summary>
    private event StateChangedHandler _onStateChanged;
    private event StateflowFinishedHandler _onStateflowFinished;
    private event BeforeApplyActionHandler _onBeforeApplyAction;
    private event BreakBeforeApplyActionHandler _onBreakBeforeApplyAction;
    private event ApplyActionSuccessfulHandler _onApplyActionSuccessful;
    private event AfterApplyActionHandler _onAfterApplyAction;

    /// <summary>
    /// Setting a property replaces every subscriber of that event; adding with += keeps the
    /// existing ones.
    /// </summary>
    public StateActivateHandler onStateActivate { get { return this._onStateActivate;} set { this._onStateActivate = value; } }
    public StateDeactivateHandler onStateDeactivate { get { return this._onStateDeactivate;} set { this._onStateDeactivate = value; } }
    public StatePausedHandler onStatePaused { get { return this._onStatePaused;} set { this._onStatePaused = value; } }
    public StateResumeHandler onStateResume { get { return this._onStateResume;} set { this._onStateResume = value; } }
    public StateChangedHandler onStateChanged {get {return this._onStateChanged;}set {this._onStateChanged = value;}}
    public StateflowFinishedHandler onStateflowFinished { get { return this._onStateflowFinished; } set { this._onStateflowFinished = value; } }
    public BeforeApplyActionHandler onBeforeApplyAction { get { return this._onBeforeApplyAction; } set { this._onBeforeApplyAction = value; } }
    public BreakBeforeApplyActionHandler onBreakBeforeApplyAction { get { return this._onBreakBeforeApplyAction; } set { this._onBreakBeforeApplyAction = value; } }
    public ApplyActionSuccessfulHandler onApplyActionSuccessful { get { return this._onApplyActionSuccessful; } set { this._onApplyActionSuccessful = value; } }
    public AfterApplyActionHandler onAfterApplyAction { get { return this._onAfterApplyAction; } set { this._onAfterApplyAction = value; } }

    /// <summary>
    /// Arguments are packed into the object array in parameter order.
    /// </summary>
    protected void FireStateActivate(AbstractState state)
    {
        this._DispatchEvent(this._onStateActivate, new object[] { state }, "FireStateActivate");
    }

    protected void FireStateDeactivate(AbstractState state)
    {
        this._DispatchEvent(this._onStateDeactivate, new object[] { state }, "FireStateDeactivate");
    }

    protected void FireStatePaused(AbstractState state)
    {
        this._DispatchEvent(this._onStatePaused, new object[] { state }, "FireStatePaused");
    }

    protected void FireStateResume(AbstractState state)
    {
        this._DispatchEvent(this._onStateResume, new object[] { state }, "FireStateResume");
    }

    /// <summary>
    /// The previous state comes first, then the next one.
    /// </summary>
    protected void FireStateChanged(AbstractState prevState, AbstractState nextState)
    {
        this._DispatchEvent(this._onStateChanged, new object[] { prevState, nextState }, "FireStateChanged");
    }

    /// <summary>
    /// From here on the Fire methods are virtual, so a subclass can override them to add work or to
    /// change whether the event is raised; the first five are not.
    /// </summary>
    protected virtual void FireStateflowFinished(AbstractState lastState)
    {
        this._DispatchEvent(this._onStateflowFinished, new object[] { lastState }, "FireStateflowFinished");
    }
    
    /// <summary>
    /// Before-apply, break, successful and after-apply all pass the state together with the action.
    /// </summary>
    protected virtual void FireBeforeApplyAction(AbstractState state, AvailableAction action)
    {
        this._DispatchEvent(this._onBeforeApplyAction, new object[]{state, action}, "FireBeforeApplyAction");
    }

    protected virtual void FireBreakBeforeApplyAction(AbstractState state, AvailableAction action)
    {
        this._DispatchEvent(this._onBreakBeforeApplyAction, new object[] { state, action }, "FireBreakBeforeApplyAction");
    }
    
    protected virtual void FireApplyActionSuccessful(AbstractState state, AvailableAction action)
    {
        this._DispatchEvent(this._onApplyActionSuccessful, new object[]{state, action}, "FireApplyActionSuccessful");
    }
    
    protected virtual void FireAfterApplyAction(AbstractState state, AvailableAction action)
    {
        this._DispatchEvent(this._onAfterApplyAction,new object[]{state,action}, "FireAfterApplyAction");
    }
}
