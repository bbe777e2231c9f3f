/*
 * Harvest stage, answered with a gather action using the basket. On activation it opens a ticket
 * and fires a trigger event, on each accepted gather it fires a plant event, and after
 * deactivation it closes the ticket stored in runtime data.
 */
using Service;
using UnityEngine;

public class GatherFruitState : ActionState
{
	public GatherFruitState()
	{
		runtimeData.availableAction._actionType	= ActionTypes.GatherFruit;	
		runtimeData.availableAction._toolType	= ToolTypes.Basket;	
	}

	protected override void _CustomAfterActivateEvent()
	{
        runtimeData.ticketUid = GameService.instance.ticketManager.OpenTicket(TicketTypes.RepinFruitReady, this);
        _FireGameEvent(GameEventTypes.RepinFruitReady, GameEventCategories.Trigger, GameEventThrow.OnActivate);

		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();

		if (tutorial != null)
		{
			// Integer division clears the last digit and sets it to 2: targetID 35 becomes 32, and
			// deactivation sets it back to 30.
			tutorial.targetID = tutorial.targetID / 10 * 10 + 2;
		}			

	}

	protected override bool	_CustomApply(AvailableAction action)
	{
		bool result = base._CustomApply(action);

		if (result)
		{
			_FireGameEvent(GameEventTypes.RepinFruitReady, GameEventCategories.Plant, GameEventThrow.ApplyActionSuccessful);
		}

		return result;
	}

	protected override void _CustomAfterDeactivateEvent()
	{
        GameService.instance.ticketManager.CloseTicket(runtimeData.ticketUid);
		TutorialController tutorial = stateManager.plant.GetComponent<TutorialController>();
		
		if (tutorial != null)
		{
			tutorial.targetID = tutorial.targetID / 10 * 10;
		}			
	}
}
