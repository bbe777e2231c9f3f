/*
 * A tip listing a recipe factory's recipes. Setting model calls Init, which stops after base Init
 * when no model is set. Otherwise it takes the title from the shop buy descriptor for this factory
 * type at UpgradeLevel.None. _InitRecipes then loads a single- or double-component prefab for each
 * recipe, adds its view to tbRecipes and initialises it. The deep group controller is initialised
 * last.
 */
using UnityEngine;

// ==================================================================================== //
public partial class RecipeFactoryTips : GOTips
{
	private const string RECIPE_SINGLE_PREFAB =	"recipe.single.component.prefab";
	private const string RECIPE_DOUBLE_PREFAB =	"recipe.double.component.prefab";
	
	public DeepGroupController	deepController;
	public RecipeFactory		factory;
	
	public UILabel		labelTitle;
	public UITable		tbRecipes;
	
	private RecipeFactoryDataModel	_model;
	
	private GameObject				_cachedProductLine;
	// ------------------------------------------------------------------------------------ //
	/// <summary />
	public override GODataModel model
	{
		get
		{
			return _model;
		}
		set
		{
			_model = value as RecipeFactoryDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	public override void ShowTips()
	{
		base.ShowTips();
	}
	// ------------------------------------------------ //
	public override void Init()
	{
		base.Init();
		if (_model == null)
		{
			return;
		}
		
		// The title comes from a buy descriptor for the base, non-upgraded factory lot, and pbd is
		// used without a null check.
		Lot lot = new Lot();
		lot.objectType = ShelfTypes.Factories;
		lot.factoryType = _model.factory.model.factoryType;
		lot.upgradeLevel = UpgradeLevel.None;

		ProductBuyDescriptor pbd = Service.ShopService.instance.shopManager.priceManager.FindBuyDescriptor(lot);
		labelTitle.text = pbd.title;
		
		_InitRecipes();
		if (deepController != null) deepController.Init();
	}
	// ------------------------------------------------ //
	protected void _InitRecipes()
	{
		foreach(Recipe recipe in _model.factory.model.recipes)
		{
			RecipeViewController rvc = null;

			// Only recipes with one or two components get a view; any other count is skipped by
			// the continue below.
			if (recipe.components.Count == 1)
			{
				rvc = (Service.ResourcesService.instance.resourceManager.LoadFromResources(RECIPE_SINGLE_PREFAB) as GameObject).GetComponent<RecipeViewController>();
			}
			else if (recipe.components.Count == 2)
			{
				rvc = (Service.ResourcesService.instance.resourceManager.LoadFromResources(RECIPE_DOUBLE_PREFAB) as GameObject).GetComponent<RecipeViewController>();
			}
			
			if (rvc == null) continue;
			
			_AddRecipe(rvc);
			// The view is initialised with its recipe and factory, its timer is reset, and it is
			// marked ready according to recipe.ready.
			rvc.Init(recipe, _model.factory);
			rvc.ResetTime();
			rvc.Ready(recipe.ready);
		}
	}
	// ------------------------------------------------ //
	/// <summary>
	/// Puts the recipe in this tip's table as the craft window puts it in its own, and lays the
	/// table out again.
	/// </summary>
	private void _AddRecipe(RecipeViewController rvc)
	{
		GuiFactoryCraftManager.AddRecipe(rvc, tbRecipes);
		tbRecipes.Reposition();
	}
}
