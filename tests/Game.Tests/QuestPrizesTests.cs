/*
 * Exercises what a finished quest gives and where its goods end up, as xUnit tests on the
 * QuestTest base. Each test first registers the prefabs it needs with Host.CreatePrefab, then
 * builds its scene through QuestsTests.Scene, steps the game with Frames, and drives it by firing
 * game events, clicking through UICamera or sending animation messages. It then asserts on the
 * shop, the prize carpet, the lifts and the player's money. Services and the dragging lock are
 * static and shared between tests, so the constructor and Dispose reset them. Every test ends by
 * checking that Host.exceptions stayed empty.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// What a finished quest pays and where its goods go: side quests carried in lift boxes, prizes on
	/// the prize carpet and in the shop, the sale offer's tip.
	/// </summary>
	public class QuestPrizesTests : QuestTest
	{
		public QuestPrizesTests() : base("prizes")
		{
			// ShopService.instance outlives a single test, so its mandatory lots are reset before
			// each test builds its scene.
			ShopService.instance.mandatoryLotsManager.Reset();
		}

		public override void Dispose()
		{
			// The first test's DnD prize sets this static flag to true. Clearing it here keeps it
			// from leaking into later tests.
			DraggingController.lockDragging = false;
			base.Dispose();
		}

		private static LevelProgressData Level
		{
			// The level's progress data holds the money that the sale test sets and then checks
			// after each confirm.
			get { return GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData; }
		}

		private static ProductComponent[] Apples()
		{
			// The put event in PutApple carries this same component list, so each put matches what
			// Order asks for.
			return new[] { new ProductComponent { componentType = FruitTypes.Apple, count = 1 } };
		}

		/// <summary>
		/// An order to put apples into a box.
		/// </summary>
		private static QuestDescriptorData Order(int times)
		{
			// The times count sets how many puts finish the order. Order(2) in the side-quest test
			// completes after exactly two PutApple calls.
			QuestDescriptorData data = QuestsTests.Data(QuestTypes.Action, times);
			// This action must match the one PutApple fires (PutFruit, Basket, None), or the quest
			// would not count the event.
			data.action = new AvailableAction(ActionTypes.PutFruit, ToolTypes.Basket, ToolTypes.None);
			data.productType = ProductTypes.None;
			data.lot.fruitType = FruitTypes.Apple;
			data.productComponents = Apples();
			return data;
		}

		private static void PutApple(ActionController box)
		{
			// The event goes through the game's own dispatcher, so the quest sees it just as it
			// would see a player's put.
			GameEvent put = new GameEvent(GameEventCategories.Action, new AvailableAction(ActionTypes.PutFruit, ToolTypes.Basket, ToolTypes.None), true);
			put.components = Apples();
			// The target is the box's own action controller, which ties the put to the quest whose
			// box received it.
			put.targetActionController = box;
			GameService.instance.gameProgress.eventDispatcher.FireEvent(put);
		}

		/// <summary>
		/// A box prefab as the neighbour and lift boxes are: the quest item, its put-fruit and
		/// put-container states on the box's own action controller, its slider and star.
		/// </summary>
		internal static void BoxPrefab(string name)
		{
			Host.CreatePrefab(name, p =>
			{
				NeighborQuestItem item = QuestsTests.Filled<NeighborQuestItem>(p);
				Set(item, "_cachedTransform", null);
				item.timeRemind = new RemindDescriptor();
				item.putFruitState = p.AddComponent<ConditionState>();
				item.putCantainerState = p.AddComponent<ConditionState>();
				// Only the put-fruit state gets a controller. It is added to the box itself, which
				// is why box.GetComponent<ActionController>() finds it in the side-quest test.
				item.putFruitState.actionController = p.AddComponent<NeighborBoxActionController>();
				// The controller gets an empty array of working places rather than none.
				item.putFruitState.actionController.workingPlaces = new Vector3[0];
				item.sliderCapacityController = p.AddComponent<SliderCapacityController>();
				item.starMovementController = Child<MovementController>(p, "star");
				// The side-quest test expects this panel to be gone once the box has landed in a
				// lift.
				p.AddComponent<UIPanel>();
			});
		}

		/// <summary>
		/// A quest lift: locked until its condition state ends; its animation controller relays the
		/// clip's events.
		/// </summary>
		private static LiftDataModel Lift(string name, out ConditionState condition)
		{
			GameObject go = new GameObject(name);
			// The lift's shared data needs a Lot present before the renderer reads it.
			go.AddComponent<SharedData>().lot = new Lot();
			LiftDataModel lift = go.AddComponent<LiftDataModel>();
			go.AddComponent<TipsController>();
			lift.liftAnimationController = Child<LiftAnimationController>(go, "animation");
			// Nothing fires this clip's events on its own. The side-quest test sends
			// OnMiddleAnimation and OnEndAnimation by hand.
			lift.liftAnimationController.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "lift", length = 1f };
			// The side-quest test activates, completes and then deactivates this state to unlock
			// the lift. Until then the renderer cannot render and no quest starts.
			condition = State<ConditionState>(go, "locked");
			condition.availableAction = new AvailableAction();
			return lift;
		}

		private static Lot ToolLot(ToolTypes tool, bool locked = false, PackTypes pack = PackTypes.None)
		{
			return new Lot { objectType = ShelfTypes.Tools, toolType = tool, locked = locked, packType = pack };
		}

		private static ProductBuyDescriptor Pbd(Lot lot)
		{
			// Every tool costs 10, and the tool type's name serves as both the descriptor's name
			// and its title.
			return new ProductBuyDescriptor { name = lot.toolType.ToString(), title = lot.toolType.ToString(), price = 10, lot = lot };
		}

		/// <summary>
		/// The shop's tool shelf and its price list: a hoe, can, pot, lamp and a small pack of soil.
		/// </summary>
		private static void ToolShop()
		{
			GameObject shop = GameObject.Find("shop");
			shop.GetComponent<ShopManager>().shelfs = new[] { ShelfTypes.Tools };
			// These five lots are the tools the prizes in the first test refer to: the hoe is
			// added, the can removed, the pot locked and the lamp unlocked.
			shop.GetComponent<PriceManager>().productsToBuy = Array.ConvertAll(new[] { ToolLot(ToolTypes.Hoe), ToolLot(ToolTypes.Can), ToolLot(ToolTypes.Pot), ToolLot(ToolTypes.Lamp), ToolLot(ToolTypes.Soil, false, PackTypes.Small) }, Pbd);
			// The size of a small pack. The soil prize is a small pack, so the first test expects
			// the soil on the carpet to hold 3.
			shop.GetComponent<PriceManager>().smallPackCapacity = 3;
			shop.AddComponent<ShopRenderer>();
			shop.AddComponent<EffectManager>().effects = new EffectDescriptor[0];
		}

		/// <summary>
		/// The prize carpet with its slots; a prize product is laid in the first free one.
		/// </summary>
		private static PrizeCarpet Carpet(int slots)
		{
			PrizeCarpet carpet = Add<PrizeCarpet>("prize carpet");
			carpet.gFieldItem = Child<GFieldItem>(carpet.gameObject, "field");
			carpet.slots = new PrizeCarpetSlot[slots];
			for (int i = 0; i < slots; i++)
			{
				carpet.slots[i] = Child<PrizeCarpetSlot>(carpet.gameObject, "slot " + i);
				// Each slot points back to its carpet and shows its effects on its own transform.
				carpet.slots[i].carpet = carpet;
				carpet.slots[i].effectParent = carpet.slots[i].transform;
			}
			return carpet;
		}

		/// <summary>
		/// A tool's prefab as the shop and the prize carpet take it: the tool with its action controller
		/// and states, its lot and its place on the roof's field.
		/// </summary>
		private static void ToolPrefab<T>(Lot lot) where T : Tool
		{
			// The prefab is named after the tool, so an instance is named like "Soil
			// Prefab(Clone)", as the tests assert.
			Host.CreatePrefab(lot.toolType + " Prefab", p =>
			{
				T tool = p.AddComponent<T>();
				tool.toolType = lot.toolType;
				tool.actionController = p.AddComponent<ActionController>();
				tool.actionController.workingPlaces = new Vector3[0];
				tool.inboxState = State<TimeState>(p, "inbox");
				tool.inhandsState = State<TimeState>(p, "inhands");
				SharedData shared = p.AddComponent<SharedData>();
				// The prefab gets its own Lot built from the given one, rather than holding the
				// caller's object.
				shared.lot = new Lot(lot);
				// The first test expects this field item to become a child of the carpet's field
				// item.
				shared.gFieldItem = Child<GFieldItem>(p, "field");
			});
		}

		private static Prize Prize(PrizeTypes type)
		{
			// Every list starts out non-null, so a test only fills the one list its prize type
			// reads.
			return new Prize { prizeType = type, lot = new Lot(), addedShopLots = new List<Lot>(), removedShopLots = new List<Lot>(), lockShopLots = new List<Lot>(), unlockShopLots = new List<Lot>() };
		}

		[Fact]
		public void FinishedQuestLaysItsProductOnTheCarpetChangesTheShopAndLocksDragging()
		{
			QuestDescriptorData data = QuestsTests.Data(QuestTypes.Trigger);
			data.gameEventType = GameEventTypes.FullCan;
			data.gameEventThrow = GameEventThrow.OnActivate;
			data.givePrize = true;
			Prize product = Prize(PrizeTypes.Product), add = Prize(PrizeTypes.AddShopLots), remove = Prize(PrizeTypes.RemoveShopLots);
			Prize lockLot = Prize(PrizeTypes.LockShopLots), unlock = Prize(PrizeTypes.UnlockShopLots), drag = Prize(PrizeTypes.DnD);
			product.lot = ToolLot(ToolTypes.Soil, false, PackTypes.Small);
			add.addedShopLots.Add(ToolLot(ToolTypes.Hoe));
			remove.removedShopLots.Add(ToolLot(ToolTypes.Can));
			lockLot.lockShopLots.Add(ToolLot(ToolTypes.Pot));
			unlock.unlockShopLots.Add(ToolLot(ToolTypes.Lamp));
			drag.lockDnD = true;
			data.prizes.AddRange(new[] { product, add, remove, lockLot, unlock, drag });
			// Crystals before the quest plus 4 must equal crystals after it, as checked at the end
			// of the test.
			data.prizes.Add(new Prize { prizeType = PrizeTypes.Currency, prizeCurrencyType = CurrencyTypes.Crystals, amount = 4 });
			// The soil prefab must exist before the product prize is given, because the carpet
			// makes its item from this prefab.
			ToolPrefab<Soil>(product.lot);
			PrizeCarpet carpet = null;
			QuestsTests.Scene(go =>
			{
				ToolShop();
				carpet = Carpet(2);
				go.AddComponent<TriggerQuestRenderer>();
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questSettings = new[] { QuestsTests.Settings(QuestsTests.Descriptor(go, data)) };
			});
			ShopManager shop = ShopService.instance.shopManager;
			// The shop starts with Can, Pot and a locked Lamp and no Hoe, so every shop prize has
			// a visible effect to check.
			shop.AddLots(new[] { ToolLot(ToolTypes.Can), ToolLot(ToolTypes.Pot), ToolLot(ToolTypes.Lamp, true) });
			// The ShopLot objects are kept so their lockedLot flags can be read after the prizes
			// are applied.
			ShopLot pot = shop.FindLot(ShelfTypes.Tools, ToolLot(ToolTypes.Pot)), lamp = shop.FindLot(ShelfTypes.Tools, ToolLot(ToolTypes.Lamp));
			float crystals = GameService.instance.gameProgress.profile.profileProgress.progressData.crystals;
			// These frames let the quest start before the trigger event is fired.
			Frames(5);

			GameService.instance.gameProgress.eventDispatcher.FireEvent(new GameEvent(GameEventTypes.FullCan, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction()));
			Frames(4);
			GameObject soil = carpet.slots[0].item;
			Assert.Equal("Soil Prefab(Clone)", soil.name);
			Assert.Same(carpet.slots[0].transform, soil.transform.parent);
			// The filled amount 3 comes from smallPackCapacity, because the prize lot's pack type
			// is Small.
			Assert.Equal(3, soil.GetComponent<Soil>().filled);
			// One product prize takes only the first free slot and leaves the second one empty.
			Assert.True(carpet.slots[1].isFree);
			Assert.Contains(soil.GetComponent<SharedData>().gFieldItem, carpet.gFieldItem.gFieldChildren);

			Assert.NotNull(shop.FindLot(ShelfTypes.Tools, ToolLot(ToolTypes.Hoe)));
			Assert.Null(shop.FindLot(ShelfTypes.Tools, ToolLot(ToolTypes.Can)));
			Assert.True(pot.lockedLot);
			Assert.False(lamp.lockedLot);
			Assert.True(DraggingController.lockDragging);
			Assert.Equal(crystals + 4, GameService.instance.gameProgress.profile.profileProgress.progressData.crystals);
			Assert.Empty(Host.exceptions);
		}

		/// <summary>
		/// A neighbour whose sprite plays each of its clips once in a fifth of a second.
		/// </summary>
		private static Neighbor Neighbour(GameObject parent)
		{
			Neighbor neighbour = Child<Neighbor>(parent, "neighbour");
			neighbour.sprite = neighbour.gameObject.AddComponent<tk2dAnimatedSprite>();
			neighbour.sprite.anim = neighbour.gameObject.AddComponent<tk2dSpriteAnimation>();
			// Each clip's name is the neighbour's prefix, then the clip, then ".0". Two frames at
			// 10 fps make each clip 0.2 s long.
			neighbour.sprite.anim.clips = Array.ConvertAll(new[] { "putBox", "comeBackForBox", "comeBackForBoxReverse", "takeBoxHappy", "takeBoxAngry" }, c => new tk2dSpriteAnimationClip
			{
				name = neighbour.prefix + c + ".0", fps = 10f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
				frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() }
			});
			return neighbour;
		}

		/// <summary>
		/// The sale box: its item and model, and the tip a click on it shows, with the tip's
		/// confirm and reject buttons.
		/// </summary>
		private static void SaleBoxPrefabs()
		{
			BoxPrefab("neighbor.quests.box.prefab");
			Host.CreatePrefab("gui.tips.neighbor.box.short.prefab", p => QuestsTests.Filled<NeighborQuestShortTips>(p).swPrize = QuestsTests.Filled<UIMoneyCrystalsSwitcher>(p));
			Host.CreatePrefab("gui.tips.sale.prefab", p =>
			{
				QuestsTests.Filled<SaleQuestTips>(p);
				// Each button sends a message named after itself to the tip object, so clicking
				// "Confirm" calls Confirm on the tip's components.
				foreach (string button in new[] { "Confirm", "Reject" })
				{
					UIButtonMessage message = Child<UIButtonMessage>(p, button);
					message.target = p;
					message.functionName = button;
				}
			});
			Host.CreatePrefab("neighbor.quests.box.sale.prefab", p =>
			{
				p.AddComponent<SaleQuestItem>().labelTime = Child<UILabel>(p, "time");
				p.AddComponent<SaleQuestDataModel>().question = "Buy?";
				p.AddComponent<MouseDispatcher>();
				SaleQuestTipsController tips = p.AddComponent<SaleQuestTipsController>();
				// The tip is made from this prefab under the box's "tips" child, which is how the
				// test finds it with GetComponentInChildren.
				tips.prefabName = "gui.tips.sale.prefab";
				tips.parentObject = Child<Transform>(p, "tips");
			});
		}

		[Fact]
		public void SaleTipTakesThePriceOnConfirmAndLaysTheProductOnTheCarpet()
		{
			SaleBoxPrefabs();
			Lot soil = ToolLot(ToolTypes.Soil, false, PackTypes.Small);
			ToolPrefab<Soil>(soil);
			QuestDescriptorData sale = QuestsTests.Data(QuestTypes.Sale);
			// The price of 30 is above the starting money of 20, so the first confirm cannot pay.
			sale.salePrice = 30;
			sale.lot = soil;
			sale.limitedTime = true;
			sale.dueTime = 60;
			// This format yields "1 x Soil" on the tip, as the test checks.
			sale.description = "{0} x {1}";
			NeighborQuestRenderer renderer = null;
			PrizeCarpet carpet = null;
			QuestManager manager = QuestsTests.Scene(go =>
			{
				ToolShop();
				carpet = Carpet(1);
				go.AddComponent<SoundManager>();
				Camera camera = Child<Camera>(null, "gui camera");
				camera.orthographicSize = 384;
				camera.gameObject.AddComponent<UICamera>();
				renderer = QuestsTests.Filled<NeighborQuestRenderer>(go);
				renderer.neighbors = new[] { Neighbour(go) };
				renderer.boxes = new[] { new BoxDescriptor { side = Sides.DOWN } };
				renderer.allowedIndexes = new List<int> { 0 };
				renderer.allowedNeighborIndexes = new List<int> { 0 };
				NeighborQuestCustomer customer = go.AddComponent<NeighborQuestCustomer>();
				customer._uid = 2;
				customer.questSettings = new[] { QuestsTests.Settings(QuestsTests.Descriptor(go, sale)) };
			});
			Level.money = 20;
			Frames(5);
			// Ten frames of 0.1 s add up to one second, which is enough for the neighbour's 0.2 s
			// clips to bring the box in.
			Frames(10, 0.1f);
			BaseQuest quest = manager.GetQuest(0);
			SaleQuestItem box = renderer.GetComponentInChildren<SaleQuestItem>();
			Assert.Same(quest, box.quest);

			UICamera.Click(box.gameObject);
			SaleQuestTips tip = box.GetComponentInChildren<SaleQuestTips>();
			Assert.True(tip.isShown);
			Assert.Equal("30?", tip.labelSalePrice.text);
			Assert.Equal("1 x Soil", tip.labelDescription.text);
			// The label shows the remaining time, which is the due time minus the quest's timer.
			string time = GuiManager.timeToString2(sale.dueTime - quest.timer);
			Assert.Equal(time, tip.labelTime.text);
			// Thirty frames of one second advance the timer, so the label must change and still
			// match the new remaining time.
			Frames(30, 1f);
			Assert.NotEqual(time, tip.labelTime.text);
			Assert.Equal(GuiManager.timeToString2(sale.dueTime - quest.timer), tip.labelTime.text);

			UICamera.Click(tip.transform.Find("Reject").gameObject);
			Assert.False(tip.isShown);
			UICamera.Click(box.gameObject);
			// With 20 money against a price of 30, the confirm leaves the tip open, the money
			// untouched and the quest started.
			UICamera.Click(tip.transform.Find("Confirm").gameObject);
			Assert.True(tip.isShown);
			Assert.Equal(20, Level.money);
			Assert.Equal(QuestStates.Started, quest.state);

			Level.money = 50;
			// With 50 money the confirm takes 30, leaving 20, and closes the tip. Three frames
			// later the quest is complete and the soil lies on the carpet.
			UICamera.Click(tip.transform.Find("Confirm").gameObject);
			Assert.False(tip.isShown);
			Assert.Equal(20, Level.money);
			Frames(3);
			Assert.True(quest.completed);
			Assert.Equal("Soil Prefab(Clone)", carpet.slots[0].item.name);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void ShowMeOnABuyTaskOpensTheShopAtTheLotsTab()
		{
			Lot hoe = ToolLot(ToolTypes.Hoe);
			QuestDescriptorData buy = QuestsTests.Data(QuestTypes.Buy);
			buy.lot = hoe;
			GuiShopManager gui = null;
			ShopTabController tabs = null;
			Host.CreatePrefab("tutorial.arrow.down.prefab", p => p.AddComponent<TutorialArrow>());
			QuestManager manager = QuestsTests.Scene(go =>
			{
				// After ToolShelf runs, an object named "shelf.tools" must exist, because the
				// tools tab looks its shelf up by that name.
				TutorialTests.ToolShelf(go, Pbd(hoe));
				go.AddComponent<TutorialQuestRenderer>().arrowSettings = new TutorialArrowSettings();
				GuiService.instance.guiManager = go.AddComponent<GuiManager>();
				gui = GuiService.instance.guiManager.guiShopManager = go.AddComponent<GuiShopManager>();
				gui.targetWindow = new GameObject("shop window").transform;
				tabs = gui.tabController = Add<ShopTabController>("tabs");
				// The tabs are in the order Seeds then Tools, so the tools tab has index 1, which
				// the test expects after the click.
				tabs.tabs = Array.ConvertAll(new[] { ShelfTypes.Seeds, ShelfTypes.Tools }, shelf =>
				{
					ShopTab tab = Child<ShopTab>(tabs.gameObject, "tab." + shelf);
					tab.tabController = tabs;
					tab.shopShelf = shelf == ShelfTypes.Tools ? GameObject.Find("shelf.tools").GetComponent<ShopShelf>() : Child<ShopShelf>(null, "shelf.seeds");
					tab.shopShelf.shelfType = shelf;
					tab.uiPanel = tab.gameObject.AddComponent<UIPanel>();
					tab.checkbox = tab.gameObject.AddComponent<UICheckbox>();
					tab.scrollController = tab.gameObject.AddComponent<ScrollController>();
					tab.scrollArea = tab.transform;
					return tab;
				});
				go.AddComponent<TriggerQuestRenderer>();
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questSettings = new[] { QuestsTests.Settings(QuestsTests.Descriptor(go, buy)) };
			});
			Frames(1);
			// Adding the hoe lot gives the shop a ShopItem whose tutorial controller should show
			// the arrow.
			ShopItem item = ShopService.instance.shopManager.AddLot(ShelfTypes.Tools, new Lot(hoe)).shopItem;
			Frames(5);
			PanelQuestTask task = QuestsTests.Filled<PanelQuestTask>(new GameObject("task"));
			task.gameObject.AddComponent<MouseDispatcher>();
			task.Init(manager.GetQuest(0), 0);
			Assert.False(gui.isOpened);

			// Clicking the task opens the shop window at the tab of the lot the buy quest names,
			// and points the arrow at that lot.
			UICamera.Click(task.gameObject);
			Assert.True(gui.isOpened);
			Assert.Equal(1, tabs.currentTabIndex);
			Assert.True(tabs.tabs[1].uiPanel.enabled);
			Assert.False(tabs.tabs[0].uiPanel.enabled);
			Assert.True(item.sharedData.tutorialController.isArrowVisible);
			Frames(10);
			// The arrow is visible right after the click but no longer shown ten frames later.
			Assert.False(item.sharedData.tutorialController.isArrowShown);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void SideQuestComesInAnUnlockedLiftsBoxAndLeavesInItWhenDone()
		{
			BoxPrefab("lift.quests.box.prefab");
			AdditionalQuestRenderer renderer = null;
			ConditionState first = null;
			LiftDataModel lift = null;
			QuestManager manager = QuestsTests.Scene(go =>
			{
				renderer = go.AddComponent<AdditionalQuestRenderer>();
				lift = Lift("lift 1", out first);
				// Only the first lift's lock state is kept. The second lift stays locked for the
				// whole test.
				renderer.lifts = new List<LiftDataModel> { lift, Lift("lift 2", out _) };
				NeighborQuestCustomer customer = go.AddComponent<NeighborQuestCustomer>();
				customer._uid = 2;
				customer.questRendererType = QuestRendererTypes.AdditionalQuestRenderer;
				// There are two orders of two apples each. The second one starts only once the
				// first has left in the lift.
				customer.questSettings = new[] { QuestsTests.Settings(QuestsTests.Descriptor(go, Order(2))), QuestsTests.Settings(QuestsTests.Descriptor(go, Order(2))) };
			});
			Frames(5);
			Assert.Null(manager.GetQuest(0));
			// While every lift is locked, no quest starts and the renderer cannot render.
			Assert.False(renderer.CanRender());

			first.Activate();
			first.Complete();
			// The state is activated, completed and then deactivated. This full sequence ends the
			// lock on the first lift.
			first.Deactivate(false);
			Frames(5);
			ActionQuest quest = (ActionQuest)manager.GetQuest(0);
			Assert.Equal(QuestStates.Started, quest.state);
			Transform box = quest.view;
			// The box stays at zero scale until the lift's middle frame brings it in.
			Assert.Equal(Vector3.zero, box.localScale);
			Assert.True(lift.liftAnimationController.animation.isPlaying);
			Assert.Same(quest, renderer.actionQuests[0]);

			// The middle frame moves the box under the lift's animation object, restores its full
			// scale and removes its UIPanel.
			lift.liftAnimationController.SendMessage("OnMiddleAnimation");
			Frames(1);
			Assert.Same(lift.liftAnimationController.transform, box.parent);
			Assert.Equal(Vector3.one, box.localScale);
			Assert.Null(box.GetComponent<UIPanel>());
			Assert.Same(quest, renderer.actionQuests[0]);

			PutApple(box.GetComponent<ActionController>());
			PutApple(box.GetComponent<ActionController>());
			Frames(3);
			Assert.True(quest.completed);
			// A finished order leaves the renderer's quest list at once, but the lift stays busy
			// until its animation ends.
			Assert.Empty(renderer.actionQuests);
			Assert.False(renderer.CanRender());
			// The second middle frame takes the finished box out: it is deactivated and
			// unparented.
			lift.liftAnimationController.SendMessage("OnMiddleAnimation");
			Assert.False(box.gameObject.activeSelf);
			Assert.Null(box.parent);
			Assert.False(renderer.CanRender());
			lift.liftAnimationController.SendMessage("OnEndAnimation");
			// The end of the animation frees the lift again. Only index 0 is allowed, because the
			// second lift never unlocked.
			Assert.True(renderer.CanRender());
			Assert.Equal(new List<int> { 0 }, renderer.allowedIndexes);

			// The next order, done before the lift's middle frame brings its box in, still leaves
			// in the lift and gives the lift back.
			Frames(2, 1f);
			// Two frames of one second let the renderer start the second order in the freed lift.
			ActionQuest next = (ActionQuest)manager.GetQuest(1);
			Assert.Equal(QuestStates.Started, next.state);
			PutApple(next.view.GetComponent<ActionController>());
			PutApple(next.view.GetComponent<ActionController>());
			Frames(3);
			Assert.True(next.completed);
			// Here the middle and end messages come back to back, and the box must still be
			// deactivated and unparented.
			lift.liftAnimationController.SendMessage("OnMiddleAnimation");
			lift.liftAnimationController.SendMessage("OnEndAnimation");
			Assert.False(next.view.gameObject.activeSelf);
			Assert.Null(next.view.parent);
			Assert.True(renderer.CanRender());
			Assert.Equal(new List<int> { 0 }, renderer.allowedIndexes);
			Assert.Empty(Host.exceptions);
		}
	}
}
