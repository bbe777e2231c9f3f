/*
 * Stage that waits for the watering can. Activation fires a Drying trigger event and sets the
 * tutorial target's last digit to 1; before deactivation it hides the weed sprite and clears that
 * digit to 0.
 */
using Service;
using UnityEngine;

public class NeedWaterState : ActionState
{
	public NeedWaterState()
	{
		runtimeData.availableAction._actionType	= ActionTypes.UseTool;	
		runtimeData.availableAction._toolType	= ToolTypes.Can;	
	}

	protected override void _CustomAfterActivateEvent()
	{
		_FireGameEvent(GameEventTypes.Drying, GameEventCategories.Trigger, GameEventThrow.OnActivate);
		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();

		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10 + 1;
		}			
	}

	protected override void _CustomBeforeDeactivateEvent()
	{
		// BaseState.Activate hides the weed as well, so the next stage starts without it unless it
		// shows it itself.
		stateManager.plant.ShowWeed(false);
		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();
		
		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10;
		}			
	}

}
