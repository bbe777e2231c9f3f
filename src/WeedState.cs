/*
 * Stage that waits for the hoe. Activation fires a Weed trigger event, shows the weed sprite and
 * sets the tutorial target's last digit to 3; before deactivation it hides the sprite and clears
 * that digit to 0.
 */
using Service;
using UnityEngine;

public class WeedState : ActionState
{
	public WeedState()
	{
		runtimeData.availableAction._actionType	= ActionTypes.UseTool;	
		runtimeData.availableAction._toolType	= ToolTypes.Hoe;	
	}

	protected override void _CustomAfterActivateEvent()
	{
		_FireGameEvent(GameEventTypes.Weed, GameEventCategories.Trigger, GameEventThrow.OnActivate);
		
		// This runs after BaseState.Activate has hidden the weed, so the sprite ends up visible.
		stateManager.plant.ShowWeed(true);

		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();

		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10 + 3;
		}			
	}

	protected override void _CustomBeforeDeactivateEvent()
	{
		stateManager.plant.ShowWeed(false);
		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();
		
		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10;
		}
	}
}
