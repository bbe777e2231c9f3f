/*
 * When any controlled state finishes its flow, applies the configured action to the parent action
 * controller, passing null as the second argument. The parent is read from the first
 * ActionController found on this object or its children, both at start and at the link init stage;
 * if none is found, a finished flow does nothing.
 */
using UnityEngine;
using Service;

public class ApplyActionToParentByCompleteStateController : StateController
{
	public AvailableAction action;
    protected ActionController _parentActionController;
	
	protected override void StateflowFinishedHandler(AbstractState state)
	{
        if (_parentActionController != null)
        {
			_parentActionController.ApplyAction(action, null);
		}
	}

	protected override void _Start()
	{
		base._Start();
        var actionController = gameObject.GetComponentInChildren<ActionController>();
        if (actionController != null)
        {
            _parentActionController = actionController.parentActionController;
        }
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        var actionController = gameObject.GetComponentInChildren<ActionController>();
        if (actionController != null)
        {
            _parentActionController = actionController.parentActionController;
        }
    }
}
