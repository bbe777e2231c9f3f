/*
 * Action controller for a pot stand that runs the stand's slider timer while a broken stand is
 * repaired. The timer is started in BeforeApply and stopped in BreakBeforeApply.
 */
using UnityEngine;

public class PotStandActionController : ActionController
{
	public PotStand stand;

	protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None)
			actionControllerType = ActionControllerTypes.PotStand;
	}

	public override void BeforeApply(AvailableAction action, float duration)
	{
		base.BeforeApply(action, duration);

		// Both checks must pass; any other action, or an intact stand, leaves the timer alone.
		if (!stand.broken)
			return;

		if (action.actionType != Service.ActionTypes.Repair)
			return;

		if (stand.sliderTimeController != null)
			stand.sliderTimeController.StartTimer(0.0f, duration);
	}

	public override void BreakBeforeApply(AvailableAction action, float duration)
	{
		base.BreakBeforeApply(action, duration);

		if (!stand.broken)
			return;

		if (action.actionType != Service.ActionTypes.Repair)
			return;

		if (stand.sliderTimeController != null)
			stand.sliderTimeController.StopTimer();
	}
}
