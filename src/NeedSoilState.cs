/*
 * Stage that waits for the soil tool. Activation fires a NeedSoil trigger event and sets the
 * tutorial target's last digit to 4, for example 30 to 34; the digit is cleared to 0 before
 * deactivation.
 */
using Service;

public class NeedSoilState : ActionState 
{
	public NeedSoilState()
	{
		runtimeData.availableAction._actionType	= ActionTypes.UseTool;	
		runtimeData.availableAction._toolType	= ToolTypes.Soil;
	}

	protected override void _CustomAfterActivateEvent()
	{
		_FireGameEvent(GameEventTypes.NeedSoil, GameEventCategories.Trigger, GameEventThrow.OnActivate);

		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();

		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10 + 4;
		}	
	}

	protected override void _CustomBeforeDeactivateEvent()
	{
		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();

		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10;
		}		
	}
}
