/*
 * Base component that subscribes a set of virtual handlers to every event of each state in
 * controlledStates, so subclasses react to state changes by overriding only the handlers they
 * need. Subscription runs at _Start and again at the handlers init stage and is removed in
 * _OnDestroy. A flag makes the second subscribe, or an unsubscribe without a prior subscribe, do
 * nothing.
 */
using UnityEngine;

using Service;

public class StateController : BaseBehaviour
{
	public AbstractState[] controlledStates;
    /// <summary>
    /// Prevents double subscription when both _Start and HandlersStageInit run, which would call
    /// every handler twice per event.
    /// </summary>
    private bool _handlersWereAdded = false;
    
	protected virtual void StateActivateHandler(AbstractState state)
	{
	}
	
	protected virtual void StateDeactivateHandler(AbstractState state)
	{
	}
	
	protected virtual void StatePausedHandler(AbstractState state)
	{
	}
	
	protected virtual void StateResumeHandler(AbstractState state)
	{
	}
	
	protected virtual void StateflowFinishedHandler(AbstractState state)
    {
	}
	
	protected virtual void BeforeApplyActionHandler(AbstractState state, AvailableAction action)
	{
	}
     
    protected virtual void BreakBeforeApplyActionHandler(AbstractState state, AvailableAction action)
	{
	}
	
	protected virtual void AfterApplyActionHandler(AbstractState state, AvailableAction action)
	{
	}

    /// <summary>
    /// Adds or removes all eight handlers on each non-null state. Removal walks the current array,
    /// so controlledStates must not be changed while subscribed, or the old states keep calling
    /// this object.
    /// </summary>
    private void _Handlers(bool addHandlers)
    {
        if (_handlersWereAdded == addHandlers)
        {
            return;
        }
		if (addHandlers)
        {
            foreach (AbstractState s in controlledStates)
			{
				if(s == null)
				{
					continue;
				}
                s.onStateActivate += StateActivateHandler;
				s.onStateDeactivate += StateDeactivateHandler;
				s.onStatePaused += StatePausedHandler;
				s.onStateResume += StateResumeHandler;
				s.onStateflowFinished += StateflowFinishedHandler;
                s.onBeforeApplyAction += BeforeApplyActionHandler;
                s.onBreakBeforeApplyAction += BreakBeforeApplyActionHandler;
				s.onAfterApplyAction += AfterApplyActionHandler;
			}
        }
		else
		{
            foreach (AbstractState s in controlledStates)
			{
				if(s == null)
				{
					continue;
				}
                s.onStateActivate -= StateActivateHandler;
				s.onStateDeactivate -= StateDeactivateHandler;
				s.onStatePaused -= StatePausedHandler;
				s.onStateResume -= StateResumeHandler;
				s.onStateflowFinished -= StateflowFinishedHandler;
                s.onBeforeApplyAction -= BeforeApplyActionHandler;
                s.onBreakBeforeApplyAction -= BreakBeforeApplyActionHandler;
				s.onAfterApplyAction -= AfterApplyActionHandler;
			}
		}
        _handlersWereAdded = addHandlers;
    }
	
	protected override void _Start()
	{
		base._Start();
		_Handlers(true);
	}
	
	protected override void _OnDestroy()
	{
		// Handlers are detached before base teardown so destroyed objects stop receiving state
		// events.
		_Handlers(false);
		base._OnDestroy();
	}
	
	public override void HandlersStageInit()
	{
		base.HandlersStageInit();
		_Handlers(true);
	}
}
