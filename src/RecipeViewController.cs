/*
 * Drives one recipe row in the factory UI. Init ties the recipe to this view, subscribes to free
 * product slot and factory working changes, and fills in the title, icons, count and price. The
 * factory's slot handling calls StartWork, which reserves a products-renderer slot unless the
 * recipe is internal, runs the recipe and then follows the working-time counter. When the factory
 * stops, the reserved slot is filled with the product, the start button is re-evaluated and the
 * time label is reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Service;

public class RecipeViewController : MonoBehaviour, IRecipeView, ILinkStageInit
{
	public UILabel labelTitle;
	public UILabel labelTime;
	public UIButtonDisabled buttonStart;
	public RecipeComponentView[] components;
	public RecipeProductView product;

	private RecipeFactory _factory = null;
	private Recipe _recipe = null;
	/// <summary>
	/// Reserved in OnStart, then filled and cleared when the factory stops, or handed back by
	/// CheckSlot.
	/// </summary>
	private FactoryProductSlot _cachedSlot;
	/// <summary>
	/// Keeps the working-time subscription from being added twice.
	/// </summary>
	private bool _handlerWasAdded;
	private RecipeFactoryDataModel _dataModel;
	private TutorialController _tutorialController = null;

	private Transform _cachedTransform = null;
	public Transform cachedTransform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public FactoryProductSlot slot
	{
		get {return _cachedSlot;}
	}

	/// <summary>
	/// The start button is enabled while the recipe is ready and disabled otherwise.
	/// </summary>
	public void Ready(bool ready)
	{
		if (ready) {
			buttonStart.Enable();
		}
		else {
			buttonStart.Disable();
		}
	}

	public void CheckSlot()
	{
		// Returns the reserved slot to the renderer unused.
		_factory.productsRenderer.ReleaseSlot(_cachedSlot);
		_cachedSlot = null;
	}

	public void ResetTime()
	{
		if (labelTime != null) {
			labelTime.text = Service.GuiManager.timeToString2(_recipe.produceTime);
		}

		// Unsubscribes only when subscribed, so the label stops counting and keeps showing the
		// full time.
		if (_dataModel != null && _handlerWasAdded) {
			_handlerWasAdded = false;
			_dataModel.onWorkingTimeCounterChanged -= WorkingTimeCounterChanged;
		}
	}

	public void Init(Recipe recipe, RecipeFactory factory)
	{
		_factory = factory;
		_recipe = recipe;
		_recipe.view = this;
		// Needs the shared tips controller to be set and its model to be a RecipeFactoryDataModel,
		// or the cast throws.
		_dataModel = (RecipeFactoryDataModel)_factory.sharedData.tipsController.model;
		_factory.productsRenderer.onFreeSlotsAppear += OnFreeSlotsAppear;
		_factory.onFactoryWorking += OnFactoryWorking;
		// The coroutine never yields before it ends, so all of its work runs inside StartCoroutine
		// before Init returns.
		StartCoroutine(_Init());
	}

	/// <summary>
	/// The row whose recipe starts counts its time down until ResetTime.
	/// </summary>
	public bool StartWork()
	{
		if (!OnStart()) {
			return false;
		}
		if (!_handlerWasAdded) {
			_handlerWasAdded = true;
			_dataModel.onWorkingTimeCounterChanged += WorkingTimeCounterChanged;
		}
		return true;
	}

	private IEnumerator _Init()
	{
		RecipeFactory factory = _factory;
		Recipe recipe = _recipe;
		FruitSettingsManager fsm = Service.GameService.instance.fruitSettingsManager;
		labelTitle.text = _recipe.name;

		if (fsm != null) {
			if (recipe.product != ProductTypes.SimpleFruit) {
				ProductSettings ps = fsm.GetSettings(recipe.product);
				if (ps != null) {
					UIAtlas a = product.spriteIcon.atlas = ps.recipeSettings.atlas;
					recipe.productAtlas = a;
					string spriteName = product.spriteIcon.spriteName = ps.recipeSettings.spriteName;
					recipe.productSpriteName = spriteName;
				}
			}
			else {
				FruitSettings fs = fsm.GetSettings(factory.model.slots[recipe.productSlotIndex].fruit);
				if (fs != null) {
					UIAtlas a = product.spriteIcon.atlas = fs.recipeSettings.atlas;
					recipe.productAtlas = a;
					string spriteName = product.spriteIcon.spriteName = fs.recipeSettings.spriteName;
					recipe.productSpriteName = spriteName;
				}
			}
		}
		product.spriteIcon.MakePixelPerfect();
		product.labelCount.text = recipe.productCount.ToString();
		ProductSellDescriptor descriptor = new ProductSellDescriptor();
		ProductSellDescriptor fruitDescriptor = null;
		foreach (RecipeComponent component in recipe.components) {
			fruitDescriptor = Service.ShopService.instance.priceManager.FindSellDescriptor(ToolTypes.Basket, factory.model.slots[component.slotIndex].fruit);
			if (fruitDescriptor == null) {
				Debug.LogWarning("can't find sell descriptor for '" + factory.model.slots[component.slotIndex].fruit + "'");
				continue;
			}
			// A missing sell descriptor is skipped after the warning and adds nothing. With prices
			// 2 and 4 and amounts 3 and 1, the sum is 10.
			descriptor.price += fruitDescriptor.price * component.amount;
		}

		// A recipe scale of 1.5 and a factory scale of 1 make 15 per unit; with a productCount of
		// 2 the label shows 30, while singlePrice keeps the per-unit 15.
		descriptor.price *= recipe.priceScale * factory.model.priceScale;
		product.labelPrice.text = Mathf.Round(descriptor.price * (float)recipe.productCount).ToString();
		recipe.baseProduct.singlePrice = descriptor.price;
		// The components view array must have at least as many entries as the recipe has
		// components.
		for (int i = 0; i < recipe.components.Count; ++i) {
			RecipeComponentView view = components[i];
			RecipeComponent component = recipe.components[i];
			component.view = view;
			view.UpdateStatistic(component.amountCounter, component.amount);
			if (fsm == null) {
				continue;
			}
			FruitSettings fs = fsm.GetSettings(factory.model.slots[component.slotIndex].fruit);
			if (fs == null) {
				continue;
			}
			view.spriteIcon.atlas = fs.recipeSettings.atlas;
			view.spriteIcon.spriteName = fs.recipeSettings.spriteName;
			view.spriteIcon.MakePixelPerfect();
		}
		yield break;
	}

	/// <summary>
	/// Going from no free slots to some re-checks readiness; dropping to none disables non-internal
	/// recipes, which need a slot to start, while internal recipes are left as they are.
	/// </summary>
	private void OnFreeSlotsAppear(int oldValue, int newValue)
	{
		if (oldValue == 0) {
			Ready(_recipe.ready);
		}
		else if (newValue == 0 && !_recipe.isInternal) {
			Ready(false);
		}
	}

	private void OnFactoryWorking(bool working)
	{
		// The start button stays disabled while the factory runs.
		if (working) {
			Ready(false);
		}
		else {
			// Only the view whose recipe ran holds a slot, and it fills it once.
			if (_cachedSlot != null) {
				_cachedSlot.Init(_recipe, _factory);
				_cachedSlot = null;
			}
			Ready(_recipe.ready);
			ResetTime();
		}
	}

	/// <summary>
	/// Internal recipes run without a product slot. Others need GetSlot to reserve one; without it
	/// nothing runs, and returning false leaves the recipe in the factory's waiting list.
	/// </summary>
	private bool OnStart()
	{
		if (_recipe.isInternal) {
			_cachedSlot = null;
			_factory.ExecuteRecipe(_recipe);
			_FireGameEvent();
			return true;
		}
		if (_factory.productsRenderer.GetSlot(out _cachedSlot)) {
			_factory.ExecuteRecipe(_recipe);
			_FireGameEvent();
			return true;
		}
		else {
			return false;
		}
	}

	private void _FireGameEvent()
	{
		GameProgressEventDispatcher eventDispatcher = Service.GameService.instance.gameProgress.eventDispatcher;
		// The event is only built when a handler is registered for the factory category.
		GameProgressEventDispatcher.GameEventHandler handler = eventDispatcher[GameEventCategories.Factory];
		if (handler != null) {
			GameEvent gameEvent = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Factory);
			gameEvent.lot = new Lot();
			gameEvent.lot.objectType = ShelfTypes.Factories;
			gameEvent.lot.factoryType = _factory.model.factoryType;
			eventDispatcher.FireGameEvent(gameEvent);
		}
	}

	#region unity

	private void Start()
	{
		// In the dev context the tutorial controller is looked up here; LinkStageInit also looks
		// it up.
		if (!ContextService.dev) {
			return;
		}
		_tutorialController = GetComponent<TutorialController>();
	}
	#endregion

	private void WorkingTimeCounterChanged(RecipeFactoryDataModel model, float oldValue, float newValue)
	{
		// Shows the remaining time: a produceTime of 60 and a counter of 15 display 45.
		labelTime.text = Service.GuiManager.timeToString2(_recipe.produceTime - newValue);
	}

	#region ILinkStageInit

	public void InitContext()
	{
		_InitContext();
	}

	protected void _InitContext()
	{
		ContextService.instance.AddStage(this);
	}

	public void LinkStageInit()
	{
		_tutorialController = GetComponent<TutorialController>();
	}
	#endregion
}
