/*
 * Sells the whole basket at a target in a single accepted action. After the target accepts, each
 * product fires an event with its full count and unit price and the sell sound plays. Every
 * occupied hand then receives the action once per unit. A SellLift target afterwards shows the
 * first product and plays its animation, and then the basket is emptied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Service;

public class SellAction : ToolAction
{
    public SellAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
        if(toolType == ToolTypes.Basket)
        {
            Basket basket = _tool as Basket;

            List<BaseProduct> gatheredProducts = basket.gatheredProducts;

            // args[0] is the number of distinct products, not the number of units.
            args = new object[] {basket.gatheredProducts.Count, basket};

            if(gatheredProducts.Count > 0 && targetActionController.ApplyAction(availableAction, args))
            {
				// max is read once; the list is not changed until RemoveAll.
				for(int i = 0, max = gatheredProducts.Count; i < max; i++)
				{
					GameEvent ge = new GameEvent(GameEventCategories.Action, availableAction, true);
					ge.components = gatheredProducts[i].fruitComponents.ToArray();
					ge.productType = gatheredProducts[i].productType;
					ge.count = gatheredProducts[i].count;

                    // As in PutFruitAction, simple fruit is repriced and the new price is stored
                    // on the product.
                    if(gatheredProducts[i].productType != Service.ProductTypes.SimpleFruit)
                        ge.price = gatheredProducts[i].singlePrice;
                    else
                        ge.price = gatheredProducts[i].singlePrice = Service.ShopService.instance.priceManager.GetProductSinglePrice(gatheredProducts[i]);
					FireActionGameEvent(targetActionController, ge);

                    Service.GameService.instance.soundManager.PlayClip(SoundTypes.Sell, true);

					// Hands get one action per unit; for example, a product with count 3 sends
					// three actions to each occupied hand.
					for(int j = 0; j < gatheredProducts[i].count; j++)
					{
                        foreach(Tool hand in Service.PlayerService.instance.playerHands)
                        if(hand != null)
                            hand.actionController.ApplyAction(availableAction, args);
					}
				}

				SellLift sellLift = null;
				if (Utils.GetValidatedComponent<SellLift>(targetActionController.gameObject, out sellLift))
				{
					// Only the first product is shown in the lift's inbox.
					sellLift.ShowInbox(true, gatheredProducts[0]);
					targetActionController.PlayAnimation(sellLift.stateUsed.animationName, string.Empty, false, -1, sellLift.stateUsed.durationTime);
				}

				basket.RemoveAll();

                return true;
            }
            else
            {
				FireActionGameEvent(targetActionController, availableAction, false);
                return false;
            }
        }

        // Non-basket tools are handled by the base ToolAction.
        return base.Apply(targetActionController);
    }

    public override bool CheckConstraints(ActionController targetActionController)
    {
		if(_tool != null && targetActionController.actionControllerType == ActionControllerTypes.Proxy && _tool.actionController == (targetActionController as ProxyActionController).baseActionController)
			return false;
		
        if(toolType == ToolTypes.Basket)
        {
            Basket basket = _tool as Basket;
            // CanSell decides; a refusal shows the NeedGather tip.
            bool result = basket.CanSell();
            if(!result)
                PlayerService.instance.taskController.ShowHelp(PlayerHelpTipsTypes.NeedGather);

            return result;
        }
        // Non-basket tools always pass this check.
        return true;
    }
}
