/*
 * Moves fruit one unit at a time into a basket, taken either from a plant or from a buy lift.
 * CheckConstraints stores in _plant the plant found under the target, from a pot's child plant
 * controller or from the plant controller itself, or null. Apply reads only that field, so it
 * relies on the preceding check for the same target. Apply loops while the basket has room and the
 * target accepts, firing one SimpleFruit event per unit with _gatheredFruit as its component. A
 * basket that refuses the fruit type raises a BasketNotAllowedProduct trigger.
 */
using System;
using UnityEngine;
using Service;

public class GatherFruitAction : ToolAction
{
    /// <summary>
    /// Fruit type of the last unit taken; it becomes the component type of each per-unit event.
    /// </summary>
    protected Service.FruitTypes _gatheredFruit;
    /// <summary>
    /// Written by CheckConstraints and read by Apply; null sends Apply to the buy-lift branch.
    /// </summary>
    protected Plant _plant;

    public GatherFruitAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
        Plant plantFruit = _plant;

        Basket basket = _tool as Basket;
		if (basket == null) return false;

		bool applyResult = false;
        while (!basket.IsFull() && targetActionController.ApplyAction(availableAction, args))
        {
            // With a plant, each accepted pass adds that plant's fruit; this method decrements no
            // plant count itself.
            if(plantFruit != null)
            {
                if(_plant.DEVExp)
                {
                    _gatheredFruit = plantFruit.fruit;                  
                }
                else
                {
                    _gatheredFruit = plantFruit.fruit;                                     
                }

                basket.AddProduct(_gatheredFruit, 1);
            }
            else
            {
                // Without a plant, the target's BuyLift supplies units until its filled count
                // reaches zero, which breaks the loop.
                BuyLift buyLift = null;
                if (Utils.GetValidatedComponent<BuyLift>(targetActionController.gameObject, out buyLift))
                {
                    if(buyLift.filled > 0)
                    {
                        _gatheredFruit = buyLift.type;
                        basket.AddProduct(buyLift.type, 1);
	                    buyLift.filled--;
                    }
                    else break;
                }
            }

			GameEvent ge = new GameEvent(GameEventCategories.Action, availableAction, true);
			ge.productType = ProductTypes.SimpleFruit;
			ge.components = new ProductComponent[1];
			ge.components[0] = new ProductComponent();

			ge.components[0].count = 1;
			ge.components[0].componentType = _gatheredFruit;

			FireActionGameEvent(targetActionController, ge);


			applyResult = true;
        }

        // True once any unit was gathered; the per-unit events already reported success, so only
        // the failure event is fired here.
        if(applyResult == true)
        {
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
		
        Basket basket = _tool as Basket;

		if (basket == null) return false;
        
        if(basket.IsFull()) return false;

        PlantActionController plantAC = null;
        if(targetActionController.actionControllerType == ActionControllerTypes.Pot)
        {
            plantAC = (targetActionController as PotActionController).childActionController as PlantActionController;
        }
        else if(targetActionController.actionControllerType == ActionControllerTypes.Plant)
        {
            plantAC = targetActionController as PlantActionController;
        }
        // Cleared on every check so that Apply does not use a plant left from an earlier target.
        _plant = null;

        if(plantAC != null)
        {
            if(plantAC.dataModel!=null)
            _plant = plantAC.dataModel.plant;

            // When IsFree reports true, the fruit type is not tested.
            if(basket.IsFree()) return true;
            if(_plant != null)
            {
                bool allowed = basket.IsAllowedFruit(_plant.fruit);      
				if(allowed == false)
				{
					GameEvent ge = new GameEvent(GameEventTypes.BasketNotAllowedProduct, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction());
					Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(ge);
				}

				return allowed;
            }
        }
        else
        {
            BuyLift buyLift = null;
            if (Utils.GetValidatedComponent<BuyLift>(targetActionController.gameObject, out buyLift))
            {
                if(basket.IsFree()) return true;
	            bool allowed = basket.IsAllowedFruit(buyLift.type);
				if(allowed == false)
				{
					GameEvent ge = new GameEvent(GameEventTypes.BasketNotAllowedProduct, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction());
					Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(ge);
				}

				return allowed;
            }
        }

        // Refused: targets that are neither plants nor valid buy lifts, and plant controllers
        // without a plant model when the basket is not free.
        return false;
    }
}
