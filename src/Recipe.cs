/*
 * Models crafting recipes and the factory that runs them. RecipeFactoryModel.Init binds each
 * recipe component to its input slot and each recipe to its product slot by index, and both
 * readiness and the cached product read those bindings. When a slot's count changes, the factory
 * asks each ready recipe's view to start; the view calls ExecuteRecipe, which takes the component
 * amounts out of the slots, sets the working duration and completes the put-fruit state. When the
 * working state's flow finishes, internal recipes add their output to their product slot,
 * listeners hear that the factory stopped and a produce event is fired.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Service;

[Serializable]
public class Recipe
{
	/// <summary>
	/// Shown as the row title by the recipe view.
	/// </summary>
	public string name = string.Empty;
	public ProductTypes product = ProductTypes.None;
	public int productCount = 1;
	public float produceTime;

	/// <summary>
	/// Hidden from the inspector but still serialized; set it through produced so the cached
	/// product's count follows.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private int _produced;

	public float priceScale = 1.0f;
	public bool isInternal = false;
	/// <summary>
	/// Index into the model's slots, resolved by RecipeFactoryModel.Init; an index outside the list
	/// throws there.
	/// </summary>
	public int productSlotIndex = 0;
	/// <summary>
	/// This and productSpriteName are filled in by the recipe view when it loads the product icon.
	/// </summary>
	public UIAtlas productAtlas;
	public string productSpriteName;
	public string productDescription = string.Empty;

	public List< RecipeComponent> components = null;

	/// <summary>
	/// Stays null until a view assigns itself; ready only reports to the view when it is set.
	/// </summary>
	private IRecipeView _view = null;
	/// <summary>
	/// Set by Init; ready reads it for internal recipes.
	/// </summary>
	private RecipeFactorySlot _productFactorySlot = null;
	private BaseProduct _cachedBaseProduct = null;

	public Recipe()
	{
	}

	/// <summary>
	/// Copies the components one by one through RecipeComponent's copy constructor, but not the
	/// name, icon, description, view, bound slot or cached product, so the copy must be bound again
	/// and builds its own product. Throws if the source has no component list.
	/// </summary>
	public Recipe(Recipe recipe)
	{
		productCount = recipe.productCount;
		produceTime = recipe.produceTime;
		_produced = recipe.produced;
		product = recipe.product;
		priceScale = recipe.priceScale;
		isInternal = recipe.isInternal;
		productSlotIndex = recipe.productSlotIndex;
		components = new List<RecipeComponent>(recipe.components.Count);
		foreach (RecipeComponent component in recipe.components) {
			components.Add(new RecipeComponent(component));
		}
	}

	/// <summary>
	/// Built once on first read from the fields and slot bindings of that moment and then kept;
	/// only produced is pushed into it later, so changes to priceScale, product, description or
	/// component amounts do not reach it. Each component needs its factorySlot bound, because the
	/// slot's fruit becomes the component type; for amounts 2 and 3 the product gets two components
	/// with counts 2 and 3.
	/// </summary>
	public BaseProduct baseProduct
	{
		get
		{
			if (_cachedBaseProduct == null) {
				_cachedBaseProduct = new BaseProduct();
				_cachedBaseProduct.count = produced;
				_cachedBaseProduct.priceScale = priceScale;
				_cachedBaseProduct.productType = product;
				_cachedBaseProduct.fruitComponents = new List<ProductComponent>(components.Count);
				_cachedBaseProduct.description = productDescription;
				foreach (RecipeComponent component in components) {
					ProductComponent productComponent = new ProductComponent();
					productComponent.componentType = component.factorySlot.fruit;
					productComponent.count = component.amount;
					_cachedBaseProduct.fruitComponents.Add(productComponent);
				}
			}
			return _cachedBaseProduct;
		}
	}

	public int produced
	{
		get {return _produced;}
		set
		{
			_produced = value;
			// Writing produced builds the cached product if it does not exist yet, so the slot
			// bindings must already be in place.
			baseProduct.count = _produced;
		}
	}

	public RecipeFactorySlot factorySlot
	{
		get {return _productFactorySlot;}
	}

	/// <summary>
	/// Checks room first, then every component: an internal recipe with productCount 3 on a product
	/// slot of capacity 10 and count 8 has room for 2, so it is not ready. Non-internal recipes
	/// skip the room check. Whatever the answer, it is also passed to the view when there is one.
	/// </summary>
	public bool ready
	{
		get
		{
			if (isInternal && _productFactorySlot.capacity - _productFactorySlot.count < productCount) {
				if (_view != null) {
					_view.Ready(false);
				}
				return false;
			}

			foreach (RecipeComponent component in components) {
				// Each component's collected counter must reach its amount; more than enough also
				// passes.
				if (component.amountCounter < component.amount) {
					if (_view != null) {
						_view.Ready(false);
					}
					return false;
				}
			}

			if (_view != null) {
				_view.Ready(true);
			}
			return true;
		}
	}

	public void Init(RecipeFactorySlot slot)
	{
		_productFactorySlot = slot;
	}

	public IRecipeView view
	{
		get {return _view;}
		set {_view = value;}
	}
}

[Serializable]
public class RecipeFactoryModel
{
	public List<RecipeFactorySlot> slots;
	public List<Recipe> recipes;
	public FactoryTypes factoryType;
	public float priceScale = 1.0f;

	/// <summary>
	/// Runs from the factory's _Start, ComponentStageInit and OnResolveSharedData, so the same
	/// bindings can be made more than once.
	/// </summary>
	public void Init()
	{
		foreach (Recipe recipe in recipes) {
			foreach (RecipeComponent component in recipe.components) {
				component.Init(slots[component.slotIndex]);
			}
			recipe.Init(slots[recipe.productSlotIndex]);
		}
	}

	/// <summary>
	/// Resets only the slots; recipe state is left as it is.
	/// </summary>
	public void Reset()
	{
		foreach (RecipeFactorySlot slot in slots) {
			slot.Reset();
		}
	}
}

[Serializable]
public class RecipeFactory : BaseBehaviour
{
	/// <summary>
	/// These flags gate the position saver handler: loading moves the transform to the stored
	/// position, and saving stores it under prefabName.
	/// </summary>
	public bool loadPosition = true;
	public bool savePosition = true;
	public string prefabName = string.Empty;
	public string animationPrefix = string.Empty;

	private const string PRODUCTS_BOX = "_productsBox";
	private const string SLIDER_FILL_PREFAB = "slider.fill.prefab";


	public UITable tbSliders;
	public RecipeFactoryTipsController recipeFactoryTipsController;
	public Transform craftParent;
	public GuiFactoryCraftManager guiFactoryCraftManager = null;
	public FactoryProductsRenderer productsRenderer = null;
	/// <summary>
	/// Both this and the working state must be assigned before inited turns true and ExecuteRecipe
	/// does anything.
	/// </summary>
	public RecipeFactoryPutFruitConditionState _putFruitState;
	public RecipeFactoryWorkingState _workingTimeState;
	public ComposeState composeWorkingState;
	public SliderFactoryWorkingTime sliderWorking;
	public UITable tbSlots;
    public DeepGroupController deepController;

	[SerializeField]
	[HideInInspector]
	private RecipeFactoryModel _model;
	/// <summary>
	/// Set by ExecuteRecipe and read when the working flow finishes; it holds the last recipe run.
	/// </summary>
	private Recipe _targetRecipe;
	/// <summary>
	/// Recipes that were ready but whose view could not start, for example for lack of a free
	/// product slot; while the list is not empty, _Update retries every frame.
	/// </summary>
	private List<Recipe> _waitingRecipes = new List<Recipe>();
	private bool _inited = false;
	private bool _initedViews = false;
	private bool _isWorking = false;

	public RecipeFactoryModel model
	{
		get {return _model;}
		set {_model = value;}
	}

	public delegate void FactoryWorkingHandler(bool working);

	/// <summary>
	/// Wrapped in a delegate property: += on onFactoryWorking reads, combines and writes the
	/// delegate back, while assigning with = replaces every subscriber.
	/// </summary>
	private event FactoryWorkingHandler _onFactoryWorking;
	public FactoryWorkingHandler onFactoryWorking
	{
		get {return _onFactoryWorking;}
		set {_onFactoryWorking = value;}
	}

	public RecipeFactoryPutFruitConditionState putFruitState
	{
		get {return _putFruitState;}
		set {_putFruitState = value;}
	}

	public RecipeFactoryWorkingState workingState
	{
		get {return _workingTimeState;}
		set {_workingTimeState = value;}
	}

	public bool isWorking
	{
		get
		{
			return _isWorking;
		}
	}

	public Recipe targetRecipe
	{
		get
		{
			return _targetRecipe;
		}
	}

	public int freeProductSlots
	{
		get
		{
			return productsRenderer.freeSlots;
		}
	}

	/// <summary>
	/// Lazy one-time hookup: it stays false until both states are assigned, and on the first true
	/// read it prefixes the animation names and subscribes the handlers; the flag keeps that from
	/// running twice. composeWorkingState must be assigned by then.
	/// </summary>
	public bool inited
	{
		get
		{
			if (!_inited) {
				_inited = _putFruitState != null && _workingTimeState != null;
				if (_inited) {
					_putFruitState.animationName = animationPrefix + _putFruitState.animationName;
					composeWorkingState.animationName = animationPrefix + composeWorkingState.animationName;
					_putFruitState.onStateActivate += PutFruitActivateHandler;

					_workingTimeState.onStateActivate += WorkingActivateHandler;
					_workingTimeState.onStateflowFinished += WorkingFinishedHandler;
				}
			}
			return _inited;
		}
	}


	public void InitViews()
	{
		// Guarded because three init paths call it; a second run would add a second slot prefab
		// and a second subscription for each slot.
		if (_initedViews) {
			return;
		}
		_initedViews = true;

		foreach (RecipeFactorySlot slot in _model.slots) {
			slot.onUpdateData += OnSlotDataUpdate;
			_InitSlotView(slot);
		}
		tbSlots.Reposition();
		if (deepController != null) {
			deepController.Init();
		}
        // Needs sharedData.tipsController, which OnResolveSharedData fills in before calling here.
        sharedData.tipsController._GetTips();
	}



	/// <summary>
	/// True when at least one slot that is not full accepts the fruit.
	/// </summary>
	public bool IsAllowedFruit(FruitTypes fruit)
	{
		foreach (RecipeFactorySlot slot in _model.slots) {
			if (slot.IsFull()) {
				continue;
			}
			if (slot.IsAllowedFruit(fruit)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only the first non-full slot that accepts the fruit receives it, and that slot's PutFruits
	/// result is returned; if no slot accepts, the full count comes back, so 5 in gives 5 out.
	/// </summary>
	public int PutFruits(FruitTypes putFruit, int putFruitCount)
	{
		int freeCount = putFruitCount;
		foreach (RecipeFactorySlot slot in _model.slots) {
			if (slot.IsFull()) {
				continue;
			}

			if (!slot.IsAllowedFruit(putFruit)) {
				continue;
			}
			freeCount = slot.PutFruits(putFruit, putFruitCount);
			break;
		}
		return freeCount;
	}

	/// <summary>
	/// Does not check amounts; callers start a recipe only after ready is true. With a slot count
	/// of 5 and an amount of 3 the slot drops to 2. The duration is set before Complete so the
	/// working state uses this recipe's time.
	/// </summary>
	public void ExecuteRecipe(Recipe recipe)
	{
		if (!inited) {
			return;
		}
		_targetRecipe = recipe;
		_workingTimeState.durationTime = recipe.produceTime;
		foreach (RecipeComponent component in recipe.components) {
			component.factorySlot.count -= component.amount;
		}

		_putFruitState.Complete();
	}

	private void _InitSlotView(RecipeFactorySlot slot)
	{
		GameObject slotGo = Service.ResourcesService.instance.resourceManager.LoadFromResources("factory.stock.slot.prefab") as GameObject;
		RecipeFactorySlotView slotView = slotGo.GetComponent<RecipeFactorySlotView>();
		// The factory is set before slotView.Init, which subscribes to
		// slot.factory.onFactoryWorking.
		slot.factory = this;
		slotView.Init(slot);
		slotGo.transform.parent = tbSlots.transform;
		slotGo.transform.localScale = Vector3.one;
		slotGo.transform.localPosition = Vector3.zero;
	}

	protected override void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);
		// Only fills in the shared tips controller when none is set; an existing one is kept.
		if (sharedData.tipsController == null) {
			sharedData.tipsController = recipeFactoryTipsController;
		}

		_model.Init();
		InitViews();
	}

	/// <summary>
	/// Reacts only to count changes. Recipes are tried in list order; the first ready one whose
	/// view starts ends the loop and empties the waiting list, while ready recipes that fail to
	/// start are queued once each. The slot argument is not read, which lets _Update pass null.
	/// </summary>
	private void OnSlotDataUpdate(SlotDataTypes dataType, RecipeFactorySlot slot)
	{
		if (dataType != SlotDataTypes.Count) {
			return;
		}
        
		bool anyRecipeWasStarted = false;
		foreach (Recipe recipe in _model.recipes) {
			if (!recipe.ready) {
				continue;
			}

			// A ready recipe needs a view here; StartWork reserves a product slot when one is
			// needed and runs ExecuteRecipe.
			if (recipe.view.StartWork()) {
				anyRecipeWasStarted = true;
				break;
			}

			if (!_waitingRecipes.Contains(recipe)) {
				_waitingRecipes.Add(recipe);
			}
		}

		if (anyRecipeWasStarted) {
			_waitingRecipes.Clear();
		}
	}

	protected override void _OnLoadScene(Service.MementoComponent mementoComponent)
	{
		base._OnLoadScene(mementoComponent);
	}
	
	protected override void _OnSaveScene(Service.MementoComponent mementoComponent)
	{
		base._OnSaveScene(mementoComponent);
	}

	protected void PutFruitActivateHandler(AbstractState state)
	{
	}

	/// <summary>
	/// Shows the progress slider by restoring its scale; the finished handler hides it with a zero
	/// scale.
	/// </summary>
	protected void WorkingActivateHandler(AbstractState state)
	{
		if (sliderWorking != null) {
			sliderWorking.cachedTransform.localScale = Vector3.one;
		}
		_isWorking = true;
		if (_onFactoryWorking != null) {
			_onFactoryWorking(true);
		}
	}

	protected void WorkingFinishedHandler(AbstractState state)
	{
		if (sliderWorking != null) {
			sliderWorking.cachedTransform.localScale = Vector3.zero;
		}
		// Needs _targetRecipe from ExecuteRecipe. Internal output goes straight into the product
		// slot: a count of 2 plus a productCount of 3 gives 5.
		if (_targetRecipe.isInternal) {
			_targetRecipe.factorySlot.count += _targetRecipe.productCount;
		}
		_isWorking = false;
		if (_onFactoryWorking != null) {
			_onFactoryWorking(false);
		}

		GameEvent gameEvent = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Produce);
		// An internal recipe has no view slot, so the recipe's own product is read.
		BaseProduct product = _targetRecipe.baseProduct;
		gameEvent.productType = product.productType;
		gameEvent.components = product.fruitComponents.ToArray();
		// The event count is the recipe's productCount, not the cached product's count, which
		// mirrors produced.
		gameEvent.count = _targetRecipe.productCount;
		Service.GameService.instance.gameProgress.eventDispatcher.FireGameEvent(gameEvent);
	}

	private void _AddStatistic(int count)
	{
		Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddRecipeFactory(this, count);
	}

	private void _RemoveStatistic(int count, bool destroy)
	{
		Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.RemoveRecipeFactory(this, count, destroy);
	}

	#region unity

	protected override void _Awake()
	{
		base._Awake();
		// Paired with _Handlers(false) in _OnDestroy so the position saver subscription does not
		// outlive the factory.
		_Handlers(true);
	}

	protected override void _Start()
	{
		base._Start();
		_model.Init();
		// Counted once here and removed once in _OnDestroy.
		_AddStatistic(1);

		if (sharedData != null) {
			InitViews();
		}
		// Reading inited runs its one-time hookup; the local itself is not used.
		bool inited = this.inited;
	}

	protected override void _Update()
	{
		base._Update();
		// OnSlotDataUpdate acts on Count only.
		if (_waitingRecipes.Count > 0) {
			OnSlotDataUpdate(SlotDataTypes.Count, null);
		}
	}

	protected override void _OnDestroy()
	{
		_RemoveStatistic(1, true);
		_Handlers(false);
		base._OnDestroy();
	}

	#endregion

	#region position saver
	
	/// <summary>
	/// Keeps the current position when nothing is stored; otherwise it moves the factory and marks
	/// any FirstTimePosition component as no longer first time.
	/// </summary>
	protected void _LoadPosition()
	{
		if (!loadPosition) {
			return;
		}

		Service.InterLevelSaverDescriptor descriptor = 
			Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.Factory, DecorTypes.None, 0);
		if (descriptor == null) {
			return;
		}
		cachedTransform.position = descriptor.position;
	
		if (GetComponent<FirstTimePosition>() != null) {
			GetComponent<FirstTimePosition>().firstTime = false;
		}
	}
	
	protected void _SavePosition()
	{
		if (!savePosition) {
			return;
		}		
		Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, 
			PositionSaverTypes.Factory, false, prefabName);
	}
	
	/// <summary>
	/// A save request saves and a load request loads, each only when its own flag allows it.
	/// </summary>
	private void PositionSaverHandler(bool save)
	{
		if (save && savePosition) {
			_SavePosition();
		} else if (!save && loadPosition) {
			_LoadPosition();		
		}
	}

	private void _Handlers(bool addHandlers)
	{
		if (addHandlers) {
			Service.GameService.instance.gameProgress.eventDispatcher.onPositionSaver += PositionSaverHandler;
		} else {
			Service.GameService.instance.gameProgress.eventDispatcher.onPositionSaver -= PositionSaverHandler;
		}
	}
	
	#endregion

	#region IComponentStageInit implementation
	
	/// <summary>
	/// Repeats the _Start setup without the statistic, so it relies on the guards in InitViews and
	/// inited.
	/// </summary>
	public override void ComponentStageInit()
	{		
		base.ComponentStageInit();
		_model.Init();
		if (sharedData != null) {
			InitViews();
		}
		bool inited = this.inited;
	}
	
	#endregion

}
