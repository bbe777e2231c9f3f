/*
 * xUnit tests that build small roof scenes in the test host and drive factory code through the
 * same actions and GUI messages the game sends. BuildFactory and BuildFishFarm first call
 * _Prepare, which resets GameService and subscribes _record to the produce, action and factory
 * event categories. They then register the prefabs the code loads by name, load the "Roof" scene
 * with a callback that wires components, states and models by hand, and advance a few frames so
 * Start methods run. Each test then puts fruit in, steps frames at a fixed 1/30 s, gathers
 * products and asserts on model counts, view labels, the StateManager's current state and the
 * events collected in _events. Dispose removes the same _record delegate from all three
 * categories, and most tests end by checking that Host.exceptions is empty.
 */
using System.Collections.Generic;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Factories and recipes, the way a roof scene holds them: a recipe factory with its states, slots,
	/// tips, recipe rows and product slots; the player's basket puts fruit in and takes products out.
	/// </summary>
	public class FactoriesTests : GameTest
	{
		private RecipeFactory _factory;
		private StateManager _states;
		private RecipeFactoryPutFruitConditionState _put;
		private RecipeFactoryWorkingState _timer;
		private FactoryProductsRenderer _renderer;
		private ActionController _actions;
		private Basket _basket;
		private GuiShopManager _shop;
		/// <summary>
		/// Every event raised in the three subscribed categories, in arrival order. The field
		/// initialiser gives each test instance a fresh list.
		/// </summary>
		private List<GameEvent> _events = new List<GameEvent>();
		/// <summary>
		/// Kept as a field so Dispose can remove the very delegate instance that was added. A new
		/// lambda with the same body would not match, so removing it would leave the handler
		/// subscribed.
		/// </summary>
		private GameProgressEventDispatcher.GameEventHandler _record;

		public override void Dispose()
		{
			// Unsubscribes before base.Dispose runs. In the constraint theory _Prepare never runs
			// and _record is null; removing a null delegate leaves the chain unchanged.
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Produce] -= _record;
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] -= _record;
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Factory] -= _record;
			base.Dispose();
		}

		/// <summary>
		/// A new level's clock, no pause held, and the produce and action events recorded.
		/// </summary>
		private void _Prepare()
		{
			// Reset comes first so each test starts from a new level's progress. The pause counter
			// and mode are then set explicitly, so a pause left by an earlier test cannot hold
			// this one.
			GameService.instance.Reset();
			GameService.pauseCounter = 0;
			GameService.instance.mode = GameModes.Any;
			// A new handler is created on every call. Only the latest one is stored, which is all
			// Dispose can remove.
			_record = e => _events.Add(e);
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Produce] += _record;
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] += _record;
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Factory] += _record;
		}

		/// <summary>
		/// Builds a recipe for AppleJuice with a single component. MakeRecipe("Juice", 0, 3, 2f)
		/// needs three fruit from stock slot 0 and works for 2 s. isInternal and productSlot send
		/// the product to a stock slot instead (see the internal-recipe test). productCount is left
		/// at its default, and callers set it where it matters.
		/// </summary>
		private static Recipe MakeRecipe(string name, int slot, int amount, float time, bool isInternal = false, int productSlot = 0)
		{
			Recipe recipe = new Recipe();
			recipe.name = name;
			recipe.product = ProductTypes.AppleJuice;
			recipe.produceTime = time;
			recipe.isInternal = isInternal;
			recipe.productSlotIndex = productSlot;
			recipe.components = new List<RecipeComponent> { new RecipeComponent { slotIndex = slot, amount = amount } };
			return recipe;
		}

		/// <summary>
		/// A stock slot for one fruit kind with the given capacity. Its count is left at the
		/// default, and the tests read it back after each put because the model keeps this same
		/// object.
		/// </summary>
		private static RecipeFactorySlot MakeSlot(FruitTypes fruit, int capacity)
		{
			RecipeFactorySlot slot = new RecipeFactorySlot();
			slot.capacity = capacity;
			slot.fruit = fruit;
			return slot;
		}

		/// <summary>
		/// The shop's prices, the effect manager and the prefabs the factory loads by name; then the roof
		/// scene with one recipe factory holding the given slots and recipes and productSlots product
		/// slots, started and run until its state flow waits for fruit.
		/// </summary>
		private void BuildFactory(List<RecipeFactorySlot> slots, List<Recipe> recipes, int productSlots = 2, System.Action more = null)
		{
			// Runs before the scene loads, so events raised while the factory starts are already
			// recorded.
			_Prepare();
			// Every prefab is registered before LoadScene because the factory and its tips
			// instantiate them by these exact names.
			Host.CreatePrefab("factory.stock.slot.prefab", go => {
				RecipeFactorySlotView view = go.AddComponent<RecipeFactorySlotView>();
				view.labelStatistic = Child<UILabel>(go, "label");
				view.spriteIcon = Child<UISprite>(go, "icon");
			});
			Host.CreatePrefab("tips.recipe.factory", go => {
				RecipeFactoryTips tips = go.AddComponent<RecipeFactoryTips>();
				tips.labelTitle = Child<UILabel>(go, "label.title");
				tips.tbRecipes = Child<UITable>(go, "recipes");
				tips.spriteArrow = Child<UISprite>(go, "arrow");
				tips.spriteBackground = Child<UISprite>(go, "background");
			});
			Host.CreatePrefab("gui.tips.recipe.factory.working.prefab", go => {
				RecipeFactoryWorkingTips tips = go.AddComponent<RecipeFactoryWorkingTips>();
				Child<UILabel>(go, "label.title");
				tips.labelRecipeTitle = Child<UILabel>(go, "label.recipe");
				tips.spriteArrow = Child<UISprite>(go, "arrow");
				tips.spriteBackground = Child<UISprite>(go, "background");
			});
			Host.CreatePrefab("recipe.single.component.prefab", go => {
				RecipeViewController row = go.AddComponent<RecipeViewController>();
				row.labelTitle = Child<UILabel>(go, "title");
				row.labelTime = Child<UILabel>(go, "time");
				row.buttonStart = Child<UIButtonDisabled>(go, "start");
				// The start button gets a collider and a target sprite with two sprite names. The
				// tests read target.spriteName to see it switch between "start" and
				// "start.disabled".
				row.buttonStart.boxCollider = row.buttonStart.gameObject.AddComponent<BoxCollider>();
				row.buttonStart.target = Child<UISprite>(row.buttonStart.gameObject, "sprite");
				row.buttonStart.normalSprite = "start";
				row.buttonStart.disabledSprite = "start.disabled";
				// Exactly one component view and one product view, which fits the one-component
				// recipes MakeRecipe builds.
				row.components = new[] { new RecipeComponentView { spriteIcon = Child<UISprite>(go, "c.icon"), labelStatistic = Child<UILabel>(go, "c.count") } };
				row.product = new RecipeProductView { spriteIcon = Child<UISprite>(go, "p.icon"), labelCount = Child<UILabel>(go, "p.count"), labelPrice = Child<UILabel>(go, "p.price") };
			});

			Host.LoadScene("Roof", () => {
				GameObject shop = new GameObject("shop");
				PriceManager prices = shop.AddComponent<PriceManager>();
				Lot lot = new Lot();
				lot.objectType = ShelfTypes.Factories;
				lot.factoryType = FactoryTypes.AppleJuicer;
				// The buy descriptor pairs the name "AppleJuicer" with the title "Apple juicer".
				// The craft window test expects the name in its title label and the tips test
				// expects the title.
				prices.productsToBuy = new[] { new ProductBuyDescriptor { name = "AppleJuicer", title = "Apple juicer", lot = lot } };
				prices.productsToSell = new[] { new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Apple, price = 10 } };
				ShopManager shopManager = shop.AddComponent<ShopManager>();
				shopManager.shelfs = new ShelfTypes[0];
				shopManager.priceManager = prices;
				EffectManager effects = new GameObject("effects").AddComponent<EffectManager>();
				effects.effects = new EffectDescriptor[0];

				// The assignment expression yields the window it stores, so _shop and the
				// GuiManager's guiShopManager are the same object.
				_shop = new GameObject("gui").AddComponent<GuiManager>().guiShopManager = Window<GuiShopManager>("shop");
				GameObject go = new GameObject("factory");
				_basket = MakeBasket();
				go.AddComponent<MouseDispatcher>();
				// One ActionController serves both the local setup and the _actions field that
				// PutFromBasket applies to.
				ActionController actions = _actions = go.AddComponent<ActionController>();
				actions.workingPlaces = new Vector3[0];
				_states = go.AddComponent<StateManager>();
				actions.stateManager = _states;
				// The same Lot goes into SharedData. The first test reads lot.factoryType from the
				// recorded factory event.
				go.AddComponent<SharedData>().lot = lot;
				_factory = go.AddComponent<RecipeFactory>();
				go.AddComponent<RecipeFactoryDataModel>();
				RecipeFactoryTipsController tips = go.AddComponent<RecipeFactoryTipsController>();
				tips.prefabName = "tips.recipe.factory";
				tips.parentObject = new GameObject("tips").transform;
				tips.parentObject.parent = go.transform;
				FactoryTipsLayoutController layout = go.AddComponent<FactoryTipsLayoutController>();
				layout.factory = _factory;
				layout.baseTipsPositions = new TipsPosition[0];
				layout.workingTipsPositions = new TipsPosition[0];

				// The flow is put → working → put. working is a ComposeState whose child timer
				// counts the recipe time, and timer.nextState points back to _put. This is why the
				// first test finds _put current again once production ends.
				_put = State<RecipeFactoryPutFruitConditionState>(go, "put");
				_put.actionController = actions;
				_put.recipeFactory = _factory;
				_put.availableAction = new AvailableAction(ActionTypes.PutFruitIntoFactory, ToolTypes.Basket, ToolTypes.Basket);
				ComposeState working = State<ComposeState>(go, "working");
				_timer = State<RecipeFactoryWorkingState>(working.gameObject, "timer");
				_timer.recipeFactory = _factory;
				_put.nextState = working;
				_timer.nextState = _put;
				_states.stateFlow = new AbstractState[] { _put, working };

				// slots and recipes are stored by reference, so later reads of apples.count or
				// juiceStock.count see the factory's changes.
				RecipeFactoryModel model = new RecipeFactoryModel();
				model.slots = slots;
				model.recipes = recipes;
				model.factoryType = FactoryTypes.AppleJuicer;
				_factory.model = model;
				_factory.putFruitState = _put;
				_factory.workingState = _timer;
				_factory.composeWorkingState = working;
				_factory.tbSlots = Child<UITable>(go, "slots");
				_factory.recipeFactoryTipsController = tips;
				_renderer = Child<FactoryProductsRenderer>(go, "products");
				_factory.productsRenderer = _renderer;
				// Each product slot gets its own StateManager with a gather state whose nextState
				// is itself. This lets a slot be gathered again and again while its product count
				// lasts.
				_renderer.slots = new FactoryProductSlot[productSlots];
				for (int i = 0; i < productSlots; i++) {
					GameObject slotGo = new GameObject("product" + i);
					slotGo.transform.parent = _renderer.transform;
					FactoryProductSlot slot = slotGo.AddComponent<FactoryProductSlot>();
					slot.workingPlaces = new Vector3[0];
					slot.viewSettings = new FactoryProductSlotViewSettings { spriteIcon = Child<UISprite>(slotGo, "icon") };
					slot.boxCollider = slotGo.AddComponent<BoxCollider>();
					slot.mouseDispatcher = slotGo.AddComponent<MouseDispatcher>();
					slot.stateManager = slotGo.AddComponent<StateManager>();
					ConditionState gather = State<ConditionState>(slotGo, "gather");
					gather.availableAction = new AvailableAction(ActionTypes.GatherProduct, ToolTypes.Basket, ToolTypes.Basket);
					gather.nextState = gather;
					slot.stateManager.stateFlow = new AbstractState[] { gather };
					_renderer.slots[i] = slot;
				}
				// Runs inside the scene callback after the factory is wired but before any frame,
				// so extra objects such as the craft window join the same scene.
				if (more != null) {
					more();
				}
			});
			// GUI initialisation and three frames let Start methods run, and the state flow
			// settles on the put state before the test acts.
			GuiService.instance.Init();
			Frames(3);
		}

		/// <summary>
		/// The player's basket, as the tool box holds it.
		/// </summary>
		private static Basket MakeBasket()
		{
			// savePosition is off, so the basket takes no part in the position saver. The empty
			// workingPlaces and the two bare states are only what the basket reads.
			GameObject go = new GameObject("basket");
			Basket basket = go.AddComponent<Basket>();
			basket.toolType = ToolTypes.Basket;
			basket.savePosition = false;
			basket.actionController = go.AddComponent<ToolActionController>();
			basket.actionController.workingPlaces = new Vector3[0];
			basket.inboxState = State<AbstractState>(go, "inbox");
			basket.inhandsState = State<AbstractState>(go, "inhands");
			return basket;
		}

		/// <summary>
		/// Each recipe gets its view from the prefab when the factory builds its rows. The cast
		/// throws InvalidCastException if the view is of another type.
		/// </summary>
		private static RecipeViewController Row(Recipe recipe)
		{
			return (RecipeViewController)recipe.view;
		}

		/// <summary>
		/// What the player's task does on arriving at the factory with the basket: the put action.
		/// </summary>
		private bool PutFromBasket()
		{
			// Applies the put action straight to the factory without CheckConstraints. This
			// matches a task whose check already passed earlier, as the second test relies on.
			return ActionsService.instance.actionFactory.CreateAction(_put.availableAction, _basket).Apply(_actions);
		}

		private bool Gather(FactoryProductSlot slot)
		{
			AbstractAction gather = ActionsService.instance.actionFactory.CreateAction(new AvailableAction(ActionTypes.GatherProduct, ToolTypes.Basket, ToolTypes.Basket), _basket);
			// && short-circuits, so Apply runs only when the slot accepts the gather; otherwise
			// this returns false.
			return gather.CheckConstraints(slot) && gather.Apply(slot);
		}

		[Fact]
		public void PutFruitStartsTheRecipeWhichDeliversAProductToGather()
		{
			RecipeFactorySlot apples = MakeSlot(FruitTypes.Apple, 3);
			// Three apples for two juices in 2 s. The stock slot holds three, so the recipe can
			// start only once the slot is full.
			Recipe juice = MakeRecipe("Juice", 0, 3, 2f);
			juice.productCount = 2;
			BuildFactory(new List<RecipeFactorySlot> { apples }, new List<Recipe> { juice });
			_basket.basketCapacity = 5;
			_basket.AddProduct(FruitTypes.Apple, 1);
			_basket.AddProduct(FruitTypes.Apple, 1);

			RecipeViewController row = Row(juice);
			Assert.Equal("Juice", row.labelTitle.text);
			Assert.Equal("0/3", row.components[0].labelStatistic.text);
			Assert.Equal("2", row.product.labelCount.text);

			// Both basket apples move into stock (count 2, label "2/3"), and with one apple short
			// the factory stays idle.
			Assert.True(PutFromBasket());
			Assert.Equal(0, _basket.filled);
			Assert.Equal(2, apples.count);
			Assert.Equal("2/3", row.components[0].labelStatistic.text);
			Assert.False(_factory.isWorking);
			_basket.AddProduct(FruitTypes.Apple, 1);
			// The third apple completes the recipe. Its components are consumed at start (count
			// 0), and the factory event is raised once.
			Assert.True(PutFromBasket());
			Assert.Equal(3, _events.FindAll(e => e.gameEventCategory == GameEventCategories.Action).Count);
			Assert.Equal(0, apples.count);
			Assert.True(_factory.isWorking);
			Assert.Equal(FactoryTypes.AppleJuicer, Assert.Single(_events, e => e.gameEventCategory == GameEventCategories.Factory).lot.factoryType);
			Assert.True(row.buttonStart.disabled);
			string fullTime = row.labelTime.text;
			// 35 frames of 1/30 s is about 1.17 s of the 2 s, so the time label has changed.
			// Another 35 frames, about 2.33 s in all, ends the recipe and restores the full-time
			// text.
			Frames(35, 1f / 30f);
			Assert.NotEqual(fullTime, row.labelTime.text);
			Frames(35, 1f / 30f);
			Assert.Equal(fullTime, row.labelTime.text);
			Assert.False(_factory.isWorking);
			Assert.Same(_put, _states.currentState);
			GameEvent produced = Assert.Single(_events, e => e.gameEventCategory == GameEventCategories.Produce);
			Assert.Equal(GameEventTypes.ProduceProduct, produced.gameEventType);
			Assert.Equal(2, produced.count);
			// Slot 0 holds the recipe with both products (count 2). The first gather leaves one
			// product and keeps the recipe, and the second clears the slot.
			FactoryProductSlot slot = _renderer.slots[0];
			Assert.Same(juice, slot.recipe);
			Assert.Equal(2, slot.baseProduct.count);

			Assert.True(Gather(slot));
			Assert.Equal(1, slot.baseProduct.count);
			Assert.Same(juice, slot.recipe);
			Assert.True(Gather(slot));
			Assert.Null(slot.recipe);
			Assert.Equal(2, _basket.filled);
			Assert.Equal(2, _renderer.freeSlots);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void ARecipeWaitingForAProductSlotStartsWhenOneFrees()
		{
			RecipeFactorySlot apples = MakeSlot(FruitTypes.Apple, 3);
			// One apple, 1 s, and a single product slot, so one finished recipe fills all the
			// product space.
			Recipe juice = MakeRecipe("Juice", 0, 1, 1f);
			BuildFactory(new List<RecipeFactorySlot> { apples }, new List<Recipe> { juice }, 1);
			RecipeViewController row = Row(juice);
			_basket.AddProduct(FruitTypes.Apple, 1);
			Assert.True(PutFromBasket());
			// 40 frames is about 1.33 s, past the 1 s produce time, so the product is in the only
			// slot.
			Frames(40, 1f / 30f);
			FactoryProductSlot slot = _renderer.slots[0];
			Assert.Same(juice, slot.recipe);
			Assert.True(row.buttonStart.disabled);

			// The task's check passed before the slot filled: the apple goes in, the recipe can start
			// but has no product slot, and the row shows it ready.
			_basket.AddProduct(FruitTypes.Apple, 1);
			Assert.True(PutFromBasket());
			Assert.False(_factory.isWorking);
			Assert.False(row.buttonStart.disabled);
			Assert.Equal("start", row.buttonStart.target.spriteName);

			// Gathering frees the slot. The waiting recipe starts on the next frame, consumes the
			// apple and disables the start button again.
			Assert.True(Gather(slot));
			Frames(1);
			Assert.True(_factory.isWorking);
			Assert.Equal(0, apples.count);
			Assert.True(row.buttonStart.disabled);
			Assert.Equal("start.disabled", row.buttonStart.target.spriteName);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void EachFinishedRecipePutsItsOwnProductInTheSlotItTook()
		{
			// Two one-fruit recipes on different stock slots. The orange recipe is given its own
			// product type so its output can be told apart.
			Recipe appleJuice = MakeRecipe("Apple juice", 0, 1, 1f);
			Recipe orangeJuice = MakeRecipe("Orange juice", 1, 1, 1f);
			orangeJuice.product = ProductTypes.MultiJuice;
			BuildFactory(new List<RecipeFactorySlot> { MakeSlot(FruitTypes.Apple, 3), MakeSlot(FruitTypes.Orange, 3) }, new List<Recipe> { appleJuice, orangeJuice });
			_basket.AddProduct(FruitTypes.Apple, 1);
			Assert.True(PutFromBasket());
			Frames(40, 1f / 30f);
			FactoryProductSlot first = _renderer.slots[0];
			Assert.Same(appleJuice, first.recipe);
			Assert.True(Gather(first));
			Assert.Null(first.recipe);
			// Empties the basket so the next put carries only the orange.
			_basket.RemoveAll();
			_basket.AddProduct(FruitTypes.Orange, 1);

			Assert.True(PutFromBasket());
			Frames(40, 1f / 30f);
			// The orange recipe takes the freed slot 0 with its own product type, MultiJuice, and
			// slot 1 stays empty, leaving one free slot.
			Assert.Same(orangeJuice, first.recipe);
			Assert.Equal(ProductTypes.MultiJuice, first.baseProduct.productType);
			Assert.Null(_renderer.slots[1].recipe);
			Assert.Equal(1, _renderer.freeSlots);
		}

		[Fact]
		public void TwoRecipesStartingTogetherEachTakeTheirOwnProductSlot()
		{
			Recipe appleJuice = MakeRecipe("Apple juice", 0, 1, 1f);
			Recipe orangeJuice = MakeRecipe("Orange juice", 1, 1, 1f);
			BuildFactory(new List<RecipeFactorySlot> { MakeSlot(FruitTypes.Apple, 3), MakeSlot(FruitTypes.Orange, 3) }, new List<Recipe> { appleJuice, orangeJuice }, 3);
			_basket.basketCapacity = 5;
			// Each round puts one apple and runs 40 frames, past the 1 s produce time. By the
			// fourth round the three product slots are taken, so the last apple and the orange
			// both wait.
			for (int i = 0; i < 4; i++) {
				_basket.AddProduct(FruitTypes.Apple, 1);
				Assert.True(PutFromBasket());
				Frames(40, 1f / 30f);
			}
			_basket.AddProduct(FruitTypes.Orange, 1);
			Assert.True(PutFromBasket());

			// Both recipes wait for a product slot, and two slots free before the next frame.
			Assert.True(Gather(_renderer.slots[0]));
			Assert.True(Gather(_renderer.slots[1]));
			// After both slots free, each waiting recipe is expected in a different slot: apple
			// juice in 0 and orange juice in 1.
			Frames(40, 1f / 30f);
			Assert.Same(appleJuice, _renderer.slots[0].recipe);
			Assert.Same(orangeJuice, _renderer.slots[1].recipe);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void AnInternalRecipeFillsItsOwnSlotAndReportsTheProduct()
		{
			RecipeFactorySlot apples = MakeSlot(FruitTypes.Apple, 3);
			RecipeFactorySlot juiceStock = MakeSlot(FruitTypes.AppleJuice, 4);
			// isInternal with productSlot 1 sends the product into juiceStock, stock slot 1,
			// instead of a product slot. productCount 2 adds two.
			Recipe juice = MakeRecipe("Juice", 0, 1, 1f, true, 1);
			juice.productCount = 2;
			BuildFactory(new List<RecipeFactorySlot> { apples, juiceStock }, new List<Recipe> { juice });
			_basket.AddProduct(FruitTypes.Apple, 1);
			Assert.True(PutFromBasket());
			Assert.True(_factory.isWorking);
			Frames(40, 1f / 30f);
			Assert.False(_factory.isWorking);
			Assert.Equal(2, juiceStock.count);
			// Both product slots remain free and a single produce event still reports AppleJuice.
			Assert.Equal(2, _renderer.freeSlots);
			GameEvent produced = Assert.Single(_events, e => e.gameEventCategory == GameEventCategories.Produce);
			Assert.Equal(ProductTypes.AppleJuice, produced.productType);
			Assert.Empty(Host.exceptions);
		}
	
		/// <summary>
		/// Fish-farm fixtures set by BuildFishFarm; the recipe-factory fields above are not used by
		/// these tests.
		/// </summary>
		private FishFarm _farm;
		private FactoryUpgradedFruitConditionState _boxesState;
		private FactoryUpgradedTimeState _growing;
		private FactoryUpgradeController _upgrades;

		/// <summary>
		/// The shop's prices (none to sell) and a fish farm with two boxes of boxCapacity, its upgrade
		/// controller (one upgrade for 30), the box state and a growing state of 1 s, and the fish basket
		/// (of three) it makes.
		/// </summary>
		private void BuildFishFarm(int boxCapacity = 2)
		{
			_Prepare();
			// The slider prefab is given a foreground and a size because the farm builds one fill
			// slider per box from it.
			Host.CreatePrefab("slider.fill.prefab", go => {
				SliderFillViewController view = go.AddComponent<SliderFillViewController>();
				view.slider = Child<UISlider>(go, "slider");
				view.slider.foreground = new GameObject("fg").transform;
				view.slider.foreground.parent = view.slider.transform;
				view.slider.mSize = new Vector2(10, 70);
				view.fillIcon = Child<UISprite>(go, "icon");
				go.AddComponent<UIPanel>();
			});
			// The prefab named by model.productPrefabName. The farm instantiates it as its output
			// product, which the tests find under outputProductsBox.
			Host.CreatePrefab("fish.basket.prefab", go => {
				Basket basket = go.AddComponent<Basket>();
				basket.toolType = ToolTypes.Basket;
				basket.savePosition = false;
				basket.actionController = go.AddComponent<ToolActionController>();
				basket.actionController.workingPlaces = new Vector3[0];
				basket.inboxState = State<AbstractState>(go, "inbox");
				basket.inhandsState = State<AbstractState>(go, "inhands");
			});
			Host.LoadScene("Roof", () => {
				GameObject shop = new GameObject("shop");
				// Only the price and shop components the farm looks up; nothing is for sale here.
				shop.AddComponent<PriceManager>().productsToSell = new ProductSellDescriptor[0];
				shop.AddComponent<ShopManager>().shelfs = new ShelfTypes[0];
				_basket = MakeBasket();
				GameObject go = new GameObject("fishfarm");
				_actions = go.AddComponent<ActionController>();
				_actions.workingPlaces = new Vector3[0];
				_states = go.AddComponent<StateManager>();
				_actions.stateManager = _states;
				_upgrades = go.AddComponent<FactoryUpgradeController>();
				UpgradeDescriptor upgrade = new UpgradeDescriptor();
				upgrade.upgradeWorkingTime = true;
				upgrade.newWorkingTime = 0.5f;
				upgrade.upgradeBoxesCount = true;
				upgrade.newBoxesCount = 3;
				upgrade.upgradeBoxCapacity = true;
				upgrade.newBoxCapacity = 1;
				upgrade.upgradeAllowedFruits = true;
				upgrade.addedFruits = new[] { FruitTypes.Shrimp };
				upgrade.upgradeCountOfProducedProducts = true;
				upgrade.newOutputProductsCount = 2;
				// Index 0 is an empty descriptor and index 1 carries every change. The upgrade
				// test finds the animation prefix at "l1." first and "l2." after upgrading. One
				// level up takes the farm to 0.5 s growing, three boxes of capacity 1, shrimp
				// allowed and two output products.
				_upgrades.upgradeDescriptors = new[] { new UpgradeDescriptor(), upgrade };
				_farm = go.AddComponent<FishFarm>();
				_farm.model = new FactoryModel();
				_farm.model.requiredFruits = new List<FruitTypes>();
				_farm.model.allowedFruits = new List<FruitTypes> { FruitTypes.Rise };
				_farm.model.disallowedFruits = new List<FruitTypes>();
				// Two boxes, each of boxCapacity, so the farm starts growing only when boxCapacity
				// × 2 rice are in.
				_farm.model.factoryBoxes = new List<FactoryBox> { new FactoryBox { capacity = boxCapacity }, new FactoryBox { capacity = boxCapacity } };
				_farm.model.product = ProductTypes.FishBasket;
				_farm.model.productPrefabName = "fish.basket.prefab";
				_farm.tbSliders = Child<UITable>(go, "sliders");
				_farm.outputProductsBox = Child<BoxActionController>(go, "output");
				_farm.outputProductsBox.workingPlaces = new Vector3[0];

				_boxesState = State<FactoryUpgradedFruitConditionState>(go, "boxes");
				_boxesState.factory = _farm;
				_boxesState.upgradeController = _upgrades;
				_boxesState.availableAction = new AvailableAction(ActionTypes.PutFruit, ToolTypes.Basket, ToolTypes.Basket);
				_growing = State<FactoryUpgradedTimeState>(go, "growing");
				_growing.upgradeController = _upgrades;
				_growing.durationTime = 1f;
				// The flow is boxes → growing → boxes. The growing state is also listed in
				// controlledStates, which the upgrade changes (durationTime 1 s becomes 0.5 s).
				_boxesState.nextState = _growing;
				_growing.nextState = _boxesState;
				_states.stateFlow = new AbstractState[] { _boxesState, _growing };
				_farm.controlledStates = new AbstractState[] { _growing };
			});
			Frames(3);
		}

		private bool PutIntoFarm()
		{
			// Like PutFromBasket: the put is applied straight to the farm's action controller
			// without a constraint check.
			return ActionsService.instance.actionFactory.CreateAction(_boxesState.availableAction, _basket).Apply(_actions);
		}

		[Fact]
		public void AFullFishFarmGrowsAndHandsOverAFishBasket()
		{
			BuildFishFarm();
			// Three rice into two boxes of two fill box 0 (2) and then box 1 (1). Box 1's slider
			// reads 1/2 = 0.5, and the flow stays on the boxes state.
			_basket.AddProduct(FruitTypes.Rise, 3);
			Assert.True(PutIntoFarm());
			Assert.Equal(2, _farm.model.factoryBoxes[0].count);
			Assert.Equal(1, _farm.model.factoryBoxes[1].count);
			Assert.Same(_boxesState, _states.currentState);
			Assert.Equal(0.5f, _farm.tbSliders.GetComponentsInChildren<UISlider>()[1].sliderValue);
			_basket.AddProduct(FruitTypes.Rise, 1);
			// The fourth rice fills both boxes and moves the flow to growing. 40 frames, about
			// 1.33 s, pass the 1 s duration.
			Assert.True(PutIntoFarm());
			Assert.Same(_growing, _states.currentState);
			Frames(40, 1f / 30f);

			Basket fish = _farm.outputProductsBox.GetComponentInChildren<Basket>();
			Assert.NotNull(fish);
			// The output basket holds fish, and the produce event counts all four rice as its
			// first component. Every box is emptied and the flow returns to the boxes state.
			Assert.Equal(FruitTypes.Fish, fish.gatheredProducts[0].fruitComponents[0].componentType);
			GameEvent produced = Assert.Single(_events, e => e.gameEventCategory == GameEventCategories.Produce);
			Assert.Equal(ProductTypes.FishBasket, produced.productType);
			Assert.Equal(4, produced.components[0].count);
			Assert.All(_farm.model.factoryBoxes, box => Assert.Equal(0, box.count));
			Assert.Same(_boxesState, _states.currentState);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void TheFishBasketHoldsTheFishOfEveryBox()
		{
			// Boxes of capacity 1, so two rice fill both in one put. The output basket then holds
			// two, one for each box.
			BuildFishFarm(1);
			_basket.AddProduct(FruitTypes.Rise, 2);
			Assert.True(PutIntoFarm());
			Frames(40, 1f / 30f);

			Basket fish = _farm.outputProductsBox.GetComponentInChildren<Basket>();
			GameEvent produced = Assert.Single(_events, e => e.gameEventCategory == GameEventCategories.Produce);
			Assert.Equal(2, produced.components[0].count);
			Assert.Equal(2, fish.filled);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void UpgradingAFactoryTakesMoneyAndChangesTimeBoxesFruitAndOutput()
		{
			BuildFishFarm();
			LevelProgressData progress = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData;
			List<GameEvent> upgrades = new List<GameEvent>();
			GameProgressEventDispatcher.GameEventHandler record = e => upgrades.Add(e);
			// Upgrade events get their own handler. The finally block removes it even when an
			// assertion throws, since Dispose only removes _record.
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Upgrade] += record;
			try {
				// 20 is below the upgrade's cost: money and the "l1." prefix stay. With 100, money
				// drops to 70, so the upgrade costs 30.
				progress.money = 20;
				UICamera.Deliver(_farm.gameObject, "OnUpgrade");
				Assert.Equal(20, progress.money);
				Assert.Equal("l1.", _upgrades.animationPrefix);
				progress.money = 100;
				UICamera.Deliver(_farm.gameObject, "OnUpgrade");
				Assert.Equal(70, progress.money);
				Assert.Equal("l2.", _upgrades.animationPrefix);
				Assert.Equal(0.5f, _growing.durationTime);
				Assert.Equal(3, _farm.model.factoryBoxes.Count);
				Assert.All(_farm.model.factoryBoxes, box => Assert.Equal(1, box.capacity));
				// The box state now needs three completions, one per box, and three fill sliders
				// are rebuilt.
				Assert.Equal(3, _boxesState.countOfTimesToComplete);
				Assert.True(_farm.IsAllowedFruit(FruitTypes.Shrimp));
				Assert.Equal(2, _farm.model.outputProductsCount);
				Assert.Equal(3, _farm.tbSliders.GetComponentsInChildren<SliderFillViewController>().Length);
				Assert.Single(upgrades);

				// The last level is reached: a second upgrade is refused.
				UICamera.Deliver(_farm.gameObject, "OnUpgrade");
				Assert.Equal(70, progress.money);
				Assert.Single(upgrades);
			} finally {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Upgrade] -= record;
			}
			Assert.Empty(Host.exceptions);
		}
	
		private static T Window<T>(string name) where T : GuiWindowManager
		{
			// A window component with a child target window transform, which is the least a
			// GuiWindowManager is given here.
			GameObject go = new GameObject(name);
			T window = go.AddComponent<T>();
			window.targetWindow = new GameObject(name + ".window").transform;
			window.targetWindow.parent = go.transform;
			return window;
		}

		[Fact]
		public void TheCraftWindowShowsTheFactorySlotsAndPausesTheGameOverTheShop()
		{
			GuiFactoryCraftManager craft = null;
			BuildFactory(new List<RecipeFactorySlot> { MakeSlot(FruitTypes.Apple, 3), MakeSlot(FruitTypes.Orange, 2) }, new List<Recipe> { MakeRecipe("Juice", 0, 1, 1f) }, 2, () => {
				// The shop starts opened and shown, so the test can see the craft window close it
				// on opening.
				_shop.initOpened = _shop.initShown = true;
				craft = Window<GuiFactoryCraftManager>("craft");
				craft.factory = _factory;
				craft.labelTitle = Child<UILabel>(craft.gameObject, "title");
				craft.tbRecipes = Child<UITable>(craft.gameObject, "recipes");
				craft.tbSlots = Child<UITable>(craft.gameObject, "slots");
			});
			Assert.Equal("AppleJuicer", craft.labelTitle.text);
			RecipeFactorySlotView[] slotViews = craft.tbSlots.GetComponentsInChildren<RecipeFactorySlotView>();
			Assert.Equal(2, slotViews.Length);
			// The second view is the orange slot, built with capacity 2, and it shows "2".
			Assert.Equal("2", slotViews[1].labelStatistic.text);
			RecipeViewController row = Row(_factory.model.recipes[0]);
			// AddRecipe reparents the existing row into the craft window's recipe table.
			craft.AddRecipe(row);
			Assert.Same(craft.tbRecipes.transform, row.transform.parent);

			// Opening craft closes the shop and pauses the game. Closing it sets the mode to Play,
			// not back to the Any set by _Prepare.
			UICamera.Deliver(craft.gameObject, "OnOpen");
			Assert.True(craft.isOpened);
			Assert.False(_shop.isOpened);
			Assert.Equal(GameModes.Paused, GameService.instance.mode);
			UICamera.Deliver(craft.gameObject, "OnClose");
			Assert.False(craft.isOpened);
			Assert.Equal(GameModes.Play, GameService.instance.mode);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void AFactoryShowsItsRecipesAndAClickOnItWhileWorkingShowsTheWorkingTipForHalfASecond()
		{
			Recipe juice = MakeRecipe("Juice", 0, 1, 2f);
			BuildFactory(new List<RecipeFactorySlot> { MakeSlot(FruitTypes.Apple, 3) }, new List<Recipe> { juice });
			RecipeFactoryTipsController tips = _factory.GetComponent<RecipeFactoryTipsController>();
			// Before any work the cached tips are the normal recipe tips, with the lot title and
			// one row whose time is formatted by timeToString2.
			RecipeFactoryTips normal = Assert.IsType<RecipeFactoryTips>(tips.cachedTips);
			Assert.Equal("Apple juicer", normal.labelTitle.text);
			Assert.Same(Row(juice), Assert.Single(normal.tbRecipes.GetComponentsInChildren<RecipeViewController>(true)));
			Assert.Equal(GuiManager.timeToString2(2f), Row(juice).labelTime.text);

			// A click on an idle factory keeps the normal tips.
			UICamera.Deliver(_factory.gameObject, "OnClick");
			Assert.Same(normal, tips.cachedTips);
			_basket.AddProduct(FruitTypes.Apple, 1);
			Assert.True(PutFromBasket());
			UICamera.Deliver(_factory.gameObject, "OnClick");
			RecipeFactoryWorkingTips working = Assert.IsType<RecipeFactoryWorkingTips>(tips.cachedTips);
			Assert.True(working.isShown);
			Assert.Equal("Juice", working.labelRecipeTitle.text);
			Assert.Equal(TipsSector.RightTop, working.tipsSector);
			// 10 frames (about 0.33 s) keep the working tip shown. 8 more bring the total to 0.6 s
			// and it is hidden, so it lasts somewhere between those.
			Frames(10, 1f / 30f);
			Assert.True(working.isShown);
			Frames(8, 1f / 30f);
			Assert.False(working.isShown);
			Assert.Empty(Host.exceptions);
		}
	
		[Fact]
		public void AFactoryKeepsItsPlaceWhenTheRoofIsLeftAndLoadedAgain()
		{
			BuildFactory(new List<RecipeFactorySlot> { MakeSlot(FruitTypes.Apple, 3) }, new List<Recipe> { MakeRecipe("Juice", 0, 1, 1f) });
			PositionSaver saver = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver;
			// Clearing first leaves only this factory's entry in the saver.
			saver.Clear();
			_factory.prefabName = "juicer.prefab";
			_factory.transform.position = new Vector3(5, 6, 0);
			saver.Save();
			_factory.transform.position = Vector3.zero;

			GameService.instance.canLoadPositions = true;
			// Load is allowed only once canLoadPositions is set. The factory returns to (5, 6, 0),
			// and no "(Clone)" object is made from its prefab name, so the existing object is
			// moved rather than a new one spawned.
			saver.Load();
			Assert.Equal(new Vector3(5, 6, 0), _factory.transform.position);
			Assert.Null(GameObject.Find("juicer.prefab(Clone)"));
			Assert.Empty(Host.exceptions);
		}
	
		[Theory]
		[InlineData(ProductTypes.Any, FruitTypes.Apple, 1, FruitTypes.None, false, true)]
		[InlineData(ProductTypes.Any, FruitTypes.Any, 0, FruitTypes.Apple, false, false)]
		[InlineData(ProductTypes.SimpleFruit, FruitTypes.Apple, 3, FruitTypes.None, false, false)]
		[InlineData(ProductTypes.Any, FruitTypes.Salad, 1, FruitTypes.None, true, true)]
		[InlineData(ProductTypes.Any, FruitTypes.MultiJuice, 1, FruitTypes.None, true, false)]
		public void AContainerTakesOnlyTheProductsItsConstraintsAllow(ProductTypes type, FruitTypes allowed, int allowedCount, FruitTypes disallowed, bool salad, bool expected)
		{
			// No _Prepare here, so no events are recorded and Dispose removes a null handler. The
			// container is an ActionController with SharedData and the constraint controller under
			// test.
			ActionController box = null;
			Host.LoadScene("Roof", () => {
				_basket = MakeBasket();
				GameObject go = new GameObject("box");
				box = go.AddComponent<ActionController>();
				box.workingPlaces = new Vector3[0];
				go.AddComponent<SharedData>();
				ContainerConstraintsController constraints = go.AddComponent<ContainerConstraintsController>();
				constraints.productType = type;
				constraints.allowedComponents = new List<ProductComponent> { new ProductComponent { componentType = allowed, count = allowedCount } };
				constraints.disallowedComponents = new List<ProductComponent>();
				// FruitTypes.None in the data means the disallowed list stays empty.
				if (disallowed != FruitTypes.None) {
					constraints.disallowedComponents.Add(new ProductComponent { componentType = disallowed, count = 1 });
				}
			});
			Frames(2);
			BaseProduct product = new BaseProduct();
			product.count = 1;
			// salad puts a Salad of three tomatoes and three cucumbers into the basket; otherwise
			// it is one SimpleFruit apple. The row's allowed and disallowed components are then
			// checked against it.
			if (salad) {
				product.productType = ProductTypes.Salad;
				product.fruitComponents.Add(new ProductComponent { componentType = FruitTypes.Tomato, count = 3 });
				product.fruitComponents.Add(new ProductComponent { componentType = FruitTypes.Cucumber, count = 3 });
			} else {
				product.productType = ProductTypes.SimpleFruit;
				product.fruitComponents.Add(new ProductComponent { componentType = FruitTypes.Apple, count = 1 });
			}
			_basket.AddProduct(product);
			// Only CheckConstraints is called. The expected result comes straight from the
			// InlineData row, and nothing is applied.
			PutFruitAction put = new PutFruitAction(_basket, new AvailableAction(ActionTypes.PutFruit, ToolTypes.Basket, ToolTypes.Basket));
			Assert.Equal(expected, put.CheckConstraints(box));
		}
	}
}
