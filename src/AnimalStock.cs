/*
 * Keeps the player service in step with this stock's states: entering the ready-to-sell state
 * allows rabbit selling and adds the action controller to the player's animal stocks, while
 * entering start or being destroyed clears the flag and removes it.
 */
using UnityEngine;

using Service;

public class AnimalStock : StateController
{
	public AbstractState readyToSellRabbit = null;
	public AbstractState start = null;
	public ActionController actionController = null;

	protected override void StateActivateHandler (AbstractState state)
	{
		if (state == readyToSellRabbit) {
			PlayerService playerService = PlayerService.instance;
			playerService.canSellRabbit = true;
			playerService.animalStocks.Add(actionController);
		}
		else if (state == start) {
			RemoveActionControllerFromPlayer();
		}
	}

	protected void RemoveActionControllerFromPlayer()
	{
		PlayerService playerService = PlayerService.instance;
		// The flag is cleared outright, not counted, so any stock going back to start turns rabbit
		// selling off for the player.
		playerService.canSellRabbit = false;
		playerService.animalStocks.Remove(actionController);
	}

	protected override void _OnDestroy ()
	{
		RemoveActionControllerFromPlayer();
		base._OnDestroy();
	}
}
