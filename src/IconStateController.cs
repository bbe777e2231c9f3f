/*
 * Shows its object while a controlled state is active and hides it at start, at the component init
 * stage, just before an action applies, and on deactivation. If applying the action breaks off
 * before it happens, the object is shown again.
 */
using UnityEngine;
using Service;

public class IconStateController : StateController
{
    protected override void StateActivateHandler(AbstractState state)
    {
        gameObject.active = true;
    }
	protected override void BeforeApplyActionHandler(AbstractState state, AvailableAction action)
	{
		base.BeforeApplyActionHandler(state, action);
		gameObject.active = false;
	}
	protected override void BreakBeforeApplyActionHandler(AbstractState state, AvailableAction action)
	{
		base.BreakBeforeApplyActionHandler(state, action);
		gameObject.active = true;
	}
    protected override void StateDeactivateHandler(AbstractState state)
    {
        gameObject.active = false;
    }

	protected override void _Start()
	{
		base._Start();
        gameObject.active = false;
    }

    public override void ComponentStageInit()
    {
        base.ComponentStageInit();
        gameObject.active = false;
    }
}
