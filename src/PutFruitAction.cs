/*
 * Unloads a basket's gathered products into a target one unit at a time. CheckConstraints decides
 * whether the target takes the first product in the basket. A RecipeFactory needs a free product
 * slot and an allowed fruit, and a composite of six potatoes is checked as PotatoChips; other
 * targets go through their container constraints. Apply walks the product list, passing a unit
 * position in args[0] and the tool in args[1]. For each accepted unit it decrements the basket and
 * product counts, fires a priced event and repeats the action on every occupied hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Service;

public class PutFruitAction : ToolAction
{
    protected Service.FruitTypes _gatheredFruit;

    public PutFruitAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
        bool applyResult = false;

        List<BaseProduct> gatheredProducts = null;
		args = new object[2];

        args[1] = _tool;
        Basket basket = _tool as Basket;
		if (basket == null) return false;

		gatheredProducts = basket.gatheredProducts;

        // i indexes the list, max is its current length and j counts the products visited, so
        // args[0] = j + k + 1 is one-based: the second unit of the first product gets 0 + 1 + 1 =
        // 2.
        int i = 0,j = 0, max = gatheredProducts.Count;
        while(i < max)
        {
            int fruitMax = gatheredProducts[i].count;
            for(int k = 0; k < fruitMax; k++)
            {
                args[0] = j + k + 1;
                // A refusal stops this product, and the outer loop moves on to the next one.
                if(targetActionController.ApplyAction(availableAction, args))
                {
                    basket.filled--;
                    gatheredProducts[i].count--;
                    applyResult = true;

                    GameEvent ge = new GameEvent(GameEventCategories.Action, availableAction, true);
                    ge.components = gatheredProducts[i].fruitComponents.ToArray();
                    ge.productType = gatheredProducts[i].productType;
                    ge.count = 1;

                    // Non-fruit products keep their stored single price; simple fruit is repriced
                    // by the price manager and the new price is written back into the product.
                    if(gatheredProducts[i].productType != Service.ProductTypes.SimpleFruit)
                        ge.price = gatheredProducts[i].singlePrice;
                    else
                        ge.price = gatheredProducts[i].singlePrice = Service.ShopService.instance.priceManager.GetProductSinglePrice(gatheredProducts[i]);
                    FireActionGameEvent(targetActionController, ge);

                    foreach(Tool hand in Service.PlayerService.instance.playerHands)
                    if(hand != null)
                        hand.actionController.ApplyAction(availableAction, args);
                }
                else
                {
                    break;
                }

                if(gatheredProducts[i].count == 0)
                {
                    // An emptied product leaves the list; i and max are decremented so that the
                    // i++ below lands on the element that shifted into this index.
                    gatheredProducts.RemoveAt(i);
                    i--;max--;
                }
            }

            i++;
            j++;
        }

        // The per-unit events report success, so only a failure fires an event here.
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
		
        if(_tool.toolType == ToolTypes.Basket)
        {
            Basket basket = _tool as Basket;
	        // A target with no shared data accepts the basket without further checks, even an
	        // empty one.
	        if(targetActionController.sharedData == null) return true;

	        if(basket.gatheredProducts.Count <= 0)
	        {
		        _ShowHelp(targetActionController);
		        return false;
	        }

	        // Only the first product decides; later products in the basket are not checked.
	        BaseProduct origin = basket.gatheredProducts[0];

	        RecipeFactory factory = targetActionController.GetComponent<RecipeFactory>();
	        if(factory != null)
	        {
                if(origin.productType == Service.ProductTypes.SimpleFruit)
                {
                    if(factory.freeProductSlots == 0 || factory.IsAllowedFruit(origin.fruitComponents[0].componentType) == false)
                    {
                        return false;
                    }
                }
                else
                {
                    if(factory.freeProductSlots == 0)
                    {
                        return false;
                    }

                    // A composite product passes only if it has exactly one component of six
                    // potatoes and the factory allows PotatoChips; any other composite is refused.
                    if(origin.fruitComponents.Count == 1 && origin.fruitComponents[0].componentType == Service.FruitTypes.Potato && origin.fruitComponents[0].count == 6)
                    {
                        if(factory.IsAllowedFruit(Service.FruitTypes.PotatoChips) == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
	        }
	        
	        ContainerConstraintsController containerConstraints = targetActionController.sharedData.containerConstraintsController;

	        // Passes when there are no constraints; when the product type is Any or matches and
	        // the components are allowed; or when the types differ and CompareDifficultProducts
	        // accepts the product.
	        if(containerConstraints == null || ((containerConstraints.productType == Service.ProductTypes.Any || containerConstraints.productType == origin.productType) && 
	        (origin.fruitComponents.Count > 0 &&
	        containerConstraints != null && containerConstraints.IsAllowedComponents(origin.fruitComponents)) 

	        ||  (containerConstraints != null && containerConstraints.productType != origin.productType && containerConstraints.CompareDifficultProducts(origin))))
	        {
		        return true;
	        }
        }

        // Reached for non-basket tools and for failed container checks; shows a help tip if the
        // target supplies one.
        _ShowHelp(targetActionController);
        return false;
    }

    /// <summary>
    /// Asks the target for an atlas and help text for this tool, and shows them only when the
    /// target returns true.
    /// </summary>
    private void _ShowHelp(ActionController targetActionController)
    {
        UIAtlas atlas;
        string help;

        if(targetActionController.HelpTipsType(_tool, out atlas, out help))
        {
            PlayerService.instance.taskController.ShowHelp(atlas, help);
        }
    }
}
