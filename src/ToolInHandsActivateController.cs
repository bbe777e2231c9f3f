/*
 * State controller with two extra state references, stateInHands and stateInBox; its Awake and
 * handler overrides only forward to the base.
 */
using UnityEngine;

public class ToolInHandsActivateController : StateController
{
	public AbstractState stateInHands;
	public AbstractState stateInBox;
	
    protected override void Awake()
    {
		base.Awake();
    }
    protected override void StateDeactivateHandler(AbstractState state)
	{
		base.StateDeactivateHandler(state);
	}

    protected override void StateActivateHandler(AbstractState state)
	{
		base.StateActivateHandler(state);
	}
    
}
