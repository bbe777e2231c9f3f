/*
 * Buys a lift's full load of one product with level money and fills the player's basket from it.
 * CheckConstraints allows the purchase only when the level money covers the single price times the
 * lift capacity and the basket is empty. Apply checks the same conditions again and fires a
 * purchase event with the count and unit price. It then deducts the total, plays the lift's used
 * animation and moves units one at a time from the lift into the basket while the target keeps
 * accepting the action.
 */
using System;
using UnityEngine;
using Service;

public class BuyAction : ToolAction
{
    public BuyAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
        // Only a Basket tool can buy; any other tool makes Apply fail without firing an event.
        Basket basket = _tool as Basket;
		if (basket == null) return false;

        if(basket.IsFull()) return false;
        // A purchase needs an empty basket, not just one with room: filled must be exactly zero.
        if(basket.filled != 0) return false;

        BuyLift buyLift = null;
        if (Utils.GetValidatedComponent<BuyLift>(targetActionController.gameObject, out buyLift))
        {
            // Price of the whole load; for example, a single price of 2.5 with capacity 4 costs
            // 10.
            float totalPrice = ShopService.instance.priceManager.GetProductSinglePrice(buyLift.type) * buyLift.capacity;
            if(GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money >= totalPrice)
            {
				GameEvent ge = new GameEvent(GameEventCategories.Action, availableAction, true);
				ge.productType = ProductTypes.SimpleFruit;
				ge.components = new ProductComponent[1];
				ge.components[0] = new ProductComponent();

				ge.components[0].componentType = buyLift.type;
				ge.components[0].count = 1;
				// The purchase event carries the load size as count and the unit price, unlike the
				// per-unit events fired in the loop below.
				ge.count = buyLift.capacity;
                ge.price = ShopService.instance.priceManager.GetProductSinglePrice(buyLift.type);

				FireActionGameEvent(targetActionController, ge);
                GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money -= totalPrice;
                targetActionController.PlayAnimation(buyLift.stateUsed.animationName, string.Empty, false, -1, buyLift.stateUsed.durationTime);

				bool applyResult = false;
                // Each pass needs the target to accept the action again; the loop ends when the
                // basket fills, the target refuses or the lift has no units left.
                while (!basket.IsFull() && targetActionController.ApplyAction(availableAction, args))
                {
                    if(buyLift.filled > 0)
                    {
                        basket.AddProduct(buyLift.type, 1);
	                    buyLift.filled--;
                    }
                    else break;

					GameEvent tge = new GameEvent(GameEventCategories.Action, availableAction, true);
					tge.productType = ProductTypes.SimpleFruit;
					tge.components = new ProductComponent[1];
					tge.components[0] = new ProductComponent();

					tge.components[0].count = 1;
					tge.components[0].componentType = buyLift.type;

					FireActionGameEvent(targetActionController, tge);

					applyResult = true;
                }

                // applyResult is true once at least one unit has moved into the basket.
                if(applyResult == true) return true;
                FireActionGameEvent(targetActionController, availableAction, false);
	            return false;
            }
            else
            {
                FireActionGameEvent(targetActionController, availableAction, false);
                return false;
            }
        }

		// The target has no valid BuyLift, so a failure event is fired and the base ToolAction
		// decides the result.
		FireActionGameEvent(targetActionController, availableAction, false);
        return base.Apply(targetActionController);
    }

    public override bool CheckConstraints(ActionController targetActionController)
    {
		// A proxy whose base controller is the tool's own controller stands for the tool itself,
		// so the action never targets it.
		if(_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController)
			return false;
		
        BuyLift buyLift = null;
        if (Utils.GetValidatedComponent<BuyLift>(targetActionController.gameObject, out buyLift))
        {
            float totalPrice = ShopService.instance.priceManager.GetProductSinglePrice(buyLift.type) * buyLift.capacity;
            // Too little money shows the NeedGather help tip before refusing.
            if(GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money < totalPrice)
            {
                PlayerService.instance.taskController.ShowHelp(PlayerHelpTipsTypes.NeedGather);
                return false;
            }

            Basket basket = _tool as Basket;
			if (basket == null) return false;

            if(basket.IsFull()) return false;
            // Only an empty basket passes; a partly filled one falls through to false.
            if(basket.filled == 0)
	        return true;
        }
        return false;
    }
}
