/*
 * Takes finished products from a factory product slot into a basket, one unit per call.
 * CheckConstraints accepts only a FactoryProductSlot target whose factory recipe product maps to a
 * fruit type the basket allows. Apply then lets the target accept the action, fires a success
 * event and moves one unit from the slot into the basket.
 */
using UnityEngine;
using Service;

public class GatherProductAction : ToolAction
{

    public GatherProductAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;
		// May be null; the action still succeeds and fires its event, but no product moves.
		FactoryProductSlot factoryProductSlot = targetActionController.gameObject.GetComponent<FactoryProductSlot>();
        Basket basket = _tool as Basket;
		if (basket == null) return false;

        if (!basket.IsFull() && targetActionController.ApplyAction(availableAction, args))
        {
			FireActionGameEvent(targetActionController, availableAction, true);

			if (factoryProductSlot != null)
			{
				// The slot's product type is converted to the fruit type that the basket stores.
				Service.FruitTypes type = BaseQuest.GetFruitTypeByProductType(factoryProductSlot.baseProduct.productType);

				// The slot loses the unit the basket took. Once it is empty, it is handed back to the
				// factory renderer.
				int leftOver = basket.AddProduct(type, 1);
				// AddProduct returns what it could not take, so the slot loses 1 - leftOver: with
				// leftOver 0 the count drops by one, and with leftOver 1 it stays the same.
				factoryProductSlot.baseProduct.count -= 1 - leftOver;
				if (factoryProductSlot.baseProduct.count == 0)
					factoryProductSlot.factory.productsRenderer.ReleaseSlot(factoryProductSlot);
			}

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

		if (basket.IsFull()) return false;

		if(targetActionController is FactoryProductSlot)
		{
			FactoryProductSlot factoryProductSlot = targetActionController as FactoryProductSlot;
			// The check uses the factory's target recipe product, not the slot's current product.
			Service.FruitTypes type = BaseQuest.GetFruitTypeByProductType(factoryProductSlot.factory.targetRecipe.product);

			bool isAllowed = basket.IsAllowedFruit(type);

			if(!isAllowed)
			{
				GameEvent ge = new GameEvent(GameEventTypes.BasketNotAllowedProduct, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction());
				Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(ge);
			}
			return isAllowed;
		}

        // Any other target is refused.
        return false;
    }
}
