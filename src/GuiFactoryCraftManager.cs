/*
 * Window for a recipe factory. On init it builds a slot view for each slot in the factory model,
 * and it sets the title from the factory's tips model when the shared data, the tips controller
 * and the model are all present. Opening repositions the recipes, moves the window to the origin
 * and pauses the game only when the shop manager's Close returns true. Closing resets the local
 * position and resumes the game.
 */
using Service;

using UnityEngine;


public class GuiFactoryCraftManager : GuiWindowManager {

	public GuiFactoryCraftManager() : base() {
	}

	public override UITypes uiType {
		get { return UITypes.FactoryCraft; }
	}

	public RecipeFactory            factory;

	public UILabel                  labelTitle;

	public UITable                  tbRecipes;

	public UITable                  tbSlots;

	public void AddRecipe(RecipeViewController recipe)
	{
		// The instance form places the recipe in this window's own recipe table.
		AddRecipe(recipe, this.tbRecipes);
	}

	/// <summary>
	/// Removing the recipe's own UIPanel lets the recipes table's panel draw it, and resetting the
	/// scale undoes the scale change from reparenting. The factory's tips put recipes in their own
	/// table the same way.
	/// </summary>
	public static void AddRecipe(RecipeViewController recipe, UITable table)
	{
		var panel = recipe.gameObject.GetComponent<UIPanel>();
		if( panel != null )
		{
			Destroy(panel);
		}
		recipe.cachedTransform.parent = table.transform;
		recipe.cachedTransform.localScale = Vector3.one;
	}

	protected override void _CustomOpenAfterShow() {
        
		// Close's result gates the rest: when it returns false, the window shows without
		// repositioning or pausing the game.
		if(GuiService.instance.guiManager.guiShopManager.Close())
		{
			tbRecipes.Reposition();

			targetWindow.position = Vector3.zero;
			GameService.Pause();
		}
	}

    protected override void _CustomCloseAfterHide()
    {
		targetWindow.localPosition = Vector3.zero;
        GameService.Play();
    }

	protected override void _Init() {
        
		base._Init();
        _InitSlots();

        //Title 
        if (factory.sharedData == null)
            return;

        var tips = factory.sharedData.tipsController;

        if(tips == null)
            return ;

        // A direct cast throws if the model is of another type, so the null check below only
        // catches a null model.
        var fModel = (RecipeFactoryDataModel)tips.model;
        
        if(fModel == null)
            return ;

        labelTitle.text = fModel.factoryName;
    }

    void _InitSlots()
    {
        foreach (var slot in factory.model.slots)
        {
            // The prefab is loaded once for each slot, and its view is set up and parented under
            // the slots table.
            var prefab = ResourcesService.instance.resourceManager.LoadFromResources("factory.stock.slot.prefab") as GameObject;
            var sloTView = prefab.GetComponent<RecipeFactorySlotView>();
            sloTView.Init(slot);
            sloTView.cachedTransform.parent = tbSlots.transform;
            sloTView.cachedTransform.localScale = Vector3.one;
            sloTView.cachedTransform.localPosition = Vector3.zero;
        }
        // A single Reposition after every slot is parented lays them all out at once.
        tbSlots.Reposition();
    }
}
