/*
 * Condition state that moves a product from a basket into a recipe factory, one unit at a time.
 * ApplyAction takes the tool from args[1] and works out the fruit type from the basket's first
 * product. It succeeds only if the factory allows that type and PutFruits reports no excess. When
 * no factory is assigned, the link is taken from the action controller, both at Awake and at the
 * link stage.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/States/Conditions/Recipe Factory/Put Fruit")]
public class RecipeFactoryPutFruitConditionState : ConditionState
{
	public RecipeFactory recipeFactory;
	
	public override bool ApplyAction(AvailableAction action, params object[] args)
	{
		if (!CanProceed(action)) return false;
		
		Basket basket = null;

		// A basket is only looked for when exactly two args are given, and the tool is always the
		// second.
		if (args != null && args.Length == 2)
		{
			Tool tool = args[1] as Tool;	
			if (tool.toolType == ToolTypes.Basket)
			{
				basket = tool as Basket;
			}
		}

		// Stays None when there is no basket or it is empty, and is then passed to IsAllowedFruit
		// as None.
		FruitTypes fruitType = FruitTypes.None;

		if (basket != null && basket.gatheredProducts.Count > 0)
		{
			if (basket.gatheredProducts[0].productType == ProductTypes.SimpleFruit)
			{
				fruitType = basket.gatheredProducts[0].fruitComponents[0].componentType;
			}
			else
			if (basket.gatheredProducts[0].productType == ProductTypes.PotatoChips
			    && basket.gatheredProducts[0].fruitComponents.Count == 1
			    && basket.gatheredProducts[0].fruitComponents[0].componentType == FruitTypes.Potato
			    && basket.gatheredProducts[0].fruitComponents[0].count == 6)
			{
				// Chips count only as a single potato component of exactly 6; any other product
				// leaves None and the action fails.
				fruitType = FruitTypes.PotatoChips;
			}

			if (fruitType == FruitTypes.None)
			{
				return false;
			}
		}
		
		if (recipeFactory == null)
		{
			return false;
		}
		
		if (!recipeFactory.IsAllowedFruit(fruitType))
		{
			return false;
		}
		
		
		int excess = recipeFactory.PutFruits(fruitType, 1);
		
		// Any positive excess returned by PutFruits makes the action fail.
		if (excess > 0)
		{
			return false;
		}
		
		return true;
	}

	#region ILinkStageInit implementation

	protected override void _Awake()
	{
		base._Awake();
		
		if (this.recipeFactory == null)
		{
			this.recipeFactory = this.actionController.GetComponent<RecipeFactory>();
		}
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();
		
		if (this.recipeFactory == null)
		{
			this.recipeFactory = this.actionController.GetComponent<RecipeFactory>();
		}
	}

	#endregion
}
