/*
 * Empties a haulm basket into a target. When the target accepts the action, the basket's filled
 * count is reset to zero and each occupied player hand gets the same action. A success event is
 * then fired and a FullHaulmBox trigger goes to the game event dispatcher. CheckConstraints allows
 * this only for a Hoe-type tool, and then only when the target has no shared data or the basket
 * holds something.
 */
using System;
using UnityEngine;
using Service;

public class DropHaulmAction : ToolAction
{
    public DropHaulmAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
        bool applyResult = false;

		// args[1] carries the tool to the target and to the hands; args[0] stays null.
		args = new object[2];
        args[1] = _tool;

        HaulmBasket basket = _tool as HaulmBasket;
		if (basket == null) return false;

		if(targetActionController.ApplyAction(availableAction, args))
        {
            basket.filled = 0;
            applyResult = true;

            GameEvent ge = new GameEvent(GameEventCategories.Action, availableAction, true);
            ge.count = 1;

            foreach(Tool hand in Service.PlayerService.instance.playerHands)
            if(hand != null)
                hand.actionController.ApplyAction(availableAction, args);
        }

        if(applyResult == true)
        {
			FireActionGameEvent(targetActionController, availableAction, true);

			GameEvent ge = new GameEvent(GameEventTypes.FullHaulmBox, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction());
			Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(ge);

			return true;
        }
        else
        {
			FireActionGameEvent(targetActionController, availableAction, false);
            return false;
        }
    }

    public override bool CheckConstraints(ActionController targetActionController)
    {
		if(_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController)
			return false;

        if(_tool.toolType == ToolTypes.Hoe)
        {
            HaulmBasket basket = _tool as HaulmBasket;
	        // A target without shared data accepts the tool even when the basket is empty.
	        if(targetActionController.sharedData == null) return true;

	        if(basket.filled <= 0)
	        {
		        return false;
	        }

	        return true;
        }

        // Any tool type other than Hoe is refused.
        return false;
    }
}
