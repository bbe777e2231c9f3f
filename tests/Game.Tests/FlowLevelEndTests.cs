/*
 * Checks how a level ends, driving the game's services on scenes built in code. Each test opens
 * the first scene through FlowTests.Open or FlowTests.Level and builds the level's objects. It
 * then plays the first roof and either calls LevelCompleted or lets the countdown run out,
 * advancing frames with Frames so updates and coroutines run. Builders make objects inactive with
 * FlowTests.Held, wire their fields (often private ones set by reflection) and activate them last,
 * so Awake sees the wiring. Handlers added to GameService's event dispatcher to record events or
 * money are removed in finally blocks, because the dispatcher outlives each test.
 */
using System.Collections.Generic;
using System.Linq;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The end of a level, in the first roof's scenes as FlowTests opens them: the level's countdown, the
	/// roof completed by its tenth level, the bonus for what is left on the roof and the statistics window
	/// filling the money box.
	/// </summary>
	public class FlowLevelEndTests : GameTest
	{
		#region Helpers

		/// <summary>
		/// Read through GameService on each use, because FlowTests.Open replaces the profile with a
		/// new one at the start of every test that calls it.
		/// </summary>
		private static ProfileProgress Progress
		{
			get { return GameService.instance.gameProgress.profile.profileProgress; }
		}

		/// <summary>
		/// Follows whatever level progress the current roof progress holds at the moment it is
		/// read, so values set through it land on the level being played.
		/// </summary>
		private static LevelProgressData LevelData
		{
			get { return Progress.roofProgress.levelProgress.progressData; }
		}

		/// <summary>
		/// Level_1's scene holding the roof with the given level time and the level timer with its label
		/// and the counter its time bonus flies from.
		/// </summary>
		private static void TimedLevel(float seconds)
		{
			// The builder runs when Play loads Level_1's scene, so the roof and timer exist only
			// in that scene.
			Host.RegisterScene(Program.LevelScene(LevelTypes.Level_1), () =>
			{
				// A positive time starts the countdown; the timer test shows that -1 leaves the
				// timer unstarted and its label disabled.
				new GameObject("roof").AddComponent<RoofManager>().levelTimeInSeconds = seconds;
				// Held inactive so the controller's Awake runs only when it is activated below,
				// after its label and counter are in place.
				LevelTimeController timer = FlowTests.Held<LevelTimeController>("timer");
				timer.labelTime = timer.gameObject.AddComponent<UILabel>();
				// The counter the time bonus is counted from, with its own label as target.
				timer.fromToCounter = Add<FromToCounterEffect>("time.counter");
				timer.fromToCounter.labelTarget = timer.fromToCounter.gameObject.AddComponent<UILabel>();
				timer.gameObject.SetActive(true);
			});
		}

		/// <summary>
		/// A label bound to a profile value that counts through its counter, as the HUD and the
		/// statistics window hold them.
		/// </summary>
		private static ProfileData Data(ProfileDataTypes type)
		{
			// The object is named after the type, for example ProfileMoney, and stays inactive
			// until its counter and label are set, so its Awake finds both.
			ProfileData data = FlowTests.Held<ProfileData>(type.ToString());
			data.type = type;
			data.fromToCounterEffect = data.gameObject.AddComponent<FromToCounterEffect>();
			data.fromToCounterEffect.labelTarget = data.gameObject.AddComponent<UILabel>();
			data.gameObject.SetActive(true);
			return data;
		}

		/// <summary>
		/// targetWindow is the window's own transform, so opening and closing act on this object
		/// and isOpened can be asserted on it directly.
		/// </summary>
		private static T Window<T>(string name) where T : GuiWindowManager
		{
			T window = Add<T>(name);
			window.targetWindow = window.transform;
			return window;
		}

		/// <summary>
		/// The level's GUI: the diary, shop and statistics windows, the HUD's money, and the statistics
		/// controller with its labels, panel, counters, pig, star sprites, reactions and OK button.
		/// </summary>
		private static NGUIStatisticLevelController StatisticsWindow()
		{
			// Made in whatever scene is loaded when called, so the end-of-level test calls it
			// after the level has loaded; the last test calls it with no level played.
			GuiManager gui = Add<GuiManager>("gui");
			gui.guiDiaryManager = Window<GuiDiaryManager>("diary");
			gui.guiShopManager = Window<GuiShopManager>("shop");
			gui.guiStatisticLevelManager = Window<GuiStatisticLevelManager>("statistic");
			// The HUD's money value, made alongside the window's own counters.
			Data(ProfileDataTypes.ProfileMoney);
			NGUIStatisticLevelController statistic = gui.guiStatisticLevelManager.statisticController = Add<NGUIStatisticLevelController>("statistic.controller");
			// Each name is a private field of the controller, set by reflection through Set, so a
			// renamed field fails only when the test runs.
			foreach (string label in new[] { "uiLabelCrystals", "uiLabelMoney", "uiLabelBestMoney", "uiLabelAwards", "uiLabelYourMoney", "title" })
				Set(statistic, label, Add<UILabel>(label));
			Set(statistic, "girl", Add<UISprite>("girl"));
			Set(statistic, "dad", Add<UISprite>("dad"));
			// One sprite per possible star; with two stars earned, the end-of-level test expects
			// the first two enabled and the third not.
			Set(statistic, "starsSprite", Enumerable.Range(0, 3).Select(i => Add<UISprite>("star")).ToArray());
			// Reactions indexed 0 to 3 by name; with two stars the end-of-level test expects the
			// title "stars 2" and the sprites "girl.2" and "dad.2", which is the reaction at index
			// 2.
			Set(statistic, "reaction", Enumerable.Range(0, 4).Select(i => new StarsReaction { phrase = "stars " + i, girlSprite = "girl." + i, dadSprite = "dad." + i }).ToArray());
			NGUIPanelsController panels = FlowTests.Held<NGUIPanelsController>("panels");
			// No start panel, so nothing is shown until the level ends; LEVEL_STATISTIC is the
			// only panel mapped, and the end-of-level test checks that it becomes enabled.
			Set(panels, "startPanel", PanelType.NONE);
			Set(panels, "panelsByType", new List<PanelByType> { new PanelByType { type = PanelType.LEVEL_STATISTIC, panel = Add<UIPanel>("panel") } });
			panels.gameObject.SetActive(true);
			Set(statistic, "uiController", panels);
			Set(statistic, "panelType", PanelType.LEVEL_STATISTIC);
			GameObject ok = new GameObject("ok");
			// The end-of-level test asserts that the OK button's boxCollider is enabled, so the
			// button object carries one.
			ok.AddComponent<BoxCollider>();
			UIButtonDisabled button = ok.AddComponent<UIButtonDisabled>();
			button.target = Add<UISprite>("ok.sprite");
			Set(statistic, "uiBtnOk", button);
			GameObject pig = new GameObject("pig");
			// A one-second clip: in the end-of-level test the money box label still reads 100
			// after 160 frames and reaches 140 only after 75 more, following the pig.
			pig.AddComponent<Animation>().clip = new AnimationClip { name = "pig", length = 1 };
			Set(statistic, "pig", pig);
			statistic.statisticMoneyProfileData = Data(ProfileDataTypes.ProfileStatisticMoney);
			statistic.statisticMoneyBoxProfileData = Data(ProfileDataTypes.ProfileMoneyBox);
			return statistic;
		}

		/// <summary>
		/// Reads a non-public instance field by name; a misspelt name makes GetField return null
		/// and the call throw NullReferenceException.
		/// </summary>
		private static T Field<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
		}

		#endregion

		/// <summary>
		/// With 3 seconds the countdown starts on load and the label shows 0:02 after 35 frames.
		/// The time then runs out before 95 frames, failing the level so lastLevelStars is 0. With
		/// -1 no countdown starts and nothing ends the level, so lastLevelStars reads 2, matching
		/// the stars set after load.
		/// </summary>
		[Theory]
		[InlineData(3f)]
		[InlineData(-1f)]
		public void TheLevelTimerCountsFromTheLoadAndFailsTheLevelAtZero(float seconds)
		{
			GameWorkflow workflow = FlowTests.Open();
			TimedLevel(seconds);
			workflow.Play(RoofTypes.American_1, LevelTypes.Level_1);
			Frames(5);
			LevelTimeController timer = GameService.instance.levelTimeController;
			// Set after the level has loaded, so that a failure can be seen clearing them.
			LevelData.stars = 2;

			Assert.Equal(seconds > 0, timer.started);
			Assert.Equal(seconds > 0, timer.labelTime.enabled);
			Frames(30);
			if (seconds > 0)
				Assert.Equal("0:02", timer.labelTime.text);
			Frames(60);

			Assert.False(timer.started);
			Assert.Equal(seconds > 0 ? 0 : 2, LevelData.lastLevelStars);
		}

		[Fact]
		public void FinishingTheTenthLevelCompletesTheRoof()
		{
			GameWorkflow workflow = FlowTests.Open();
			string scene = Program.LevelScene(LevelTypes.Level_10);
			// Open clears the model's roofs, so the tenth level's Roof is added here under its
			// scene name, with the first roof's type.
			GameService.instance.gameWorkflowModel.roofs.Add(scene, new Roof { name = scene, roofType = RoofTypes.American_1, levelType = LevelTypes.Level_10 });
			foreach (string level in new[] { Program.LevelScene(LevelTypes.Level_1), scene })
				Host.RegisterScene(level, () => new GameObject("roof").AddComponent<RoofManager>().levelTimeInSeconds = -1);
			Data(ProfileDataTypes.ProfileMoney);
			List<GameEvent> events = new List<GameEvent>();
			// Records every Roof event. Finishing Level_1 must post none, so the single event left
			// is the CompleteRoof from Level_10, carrying the roof type's number as its count.
			GameProgressEventDispatcher.GameEventHandler record = e => events.Add(e);
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Roof] += record;
			try
			{
				foreach (LevelTypes level in new[] { LevelTypes.Level_1, LevelTypes.Level_10 })
				{
					workflow.Play(RoofTypes.American_1, level);
					Frames(5);
					workflow.LevelCompleted(true);
				}
			}
			finally
			{
				// Removed even when a step throws, since the dispatcher belongs to GameService and
				// would otherwise keep the handler for later tests.
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Roof] -= record;
			}

			GameEvent completed = Assert.Single(events);
			Assert.Equal(GameEventTypes.CompleteRoof, completed.gameEventType);
			Assert.Equal((int)RoofTypes.American_1, completed.count);
			Assert.True(Progress[RoofTypes.American_1, LevelTypes.Level_10].completed);
		}

		/// <summary>
		/// Five Level_Money changes are expected, in this order: the time left times 10; seeds 2 ×
		/// 3 = 6; the basket 5 × 3 × 2 = 30; the quest with four delivered 4 × 7 = 28; the
		/// factory's carrots 2 × 7 = 14. The quest with none delivered adds no change.
		/// </summary>
		[Fact]
		public void BonusPaysTheTimeLeftTheSeedsTheBasketTheDeliveredQuestFruitAndTheFactorysFruit()
		{
			GameWorkflow workflow = FlowTests.Open();
			TimedLevel(100);
			workflow.Play(RoofTypes.American_1, LevelTypes.Level_1);
			Frames(5);
			Data(ProfileDataTypes.ProfileMoney);
			PriceManager prices = FlowTests.Held<PriceManager>("shop");
			Lot tomatoSeeds = new Lot { objectType = ShelfTypes.Seeds, fruitType = FruitTypes.Tomato };
			// The seeds' lot is the same object as the seed's shared lot below, which is how the
			// seed gets its price of 3.
			prices.productsToBuy = new[] { new ProductBuyDescriptor { name = "TomatoSeed", lot = tomatoSeeds, price = 3 } };
			// Sell prices per tool and fruit: the basket's tomatoes are paid at 5 each and the
			// carrots at 7.
			prices.productsToSell = new[]
			{
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Tomato, price = 5 },
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Carrot, price = 7 }
			};
			Add<FruitSettingsManager>("fruits");
			// The shop is reached through ShopService, so the manager is registered there with
			// this price manager.
			ShopManager shop = prices.gameObject.AddComponent<ShopManager>();
			shop.priceManager = prices;
			ShopService.instance.shopManager = shop;
			LevelStatisticManager statistic = Progress.roofProgress.levelProgress.statistic;

			// Two seeds left in a pack bought at 3.
			Seed seed = FlowTests.Held<Seed>("seed");
			seed.seedFilled = 2;
			seed._sharedData = FlowTests.Held<SharedData>("seed.data");
			seed._sharedData.lot = tomatoSeeds;
			StatisticItem<Seed> seeds = new StatisticItem<Seed> { type = FruitTypes.Tomato };
			seeds.components.Add(seed);
			statistic.seeds.Add(seeds);
			// Three tomatoes in the basket, priced twice.
			Basket basket = FlowTests.Held<Basket>("basket");
			basket.toolType = ToolTypes.Basket;
			// The basket's action controller, with no working places, and both of its states are
			// set before the object is activated below.
			basket.actionController = basket.gameObject.AddComponent<ToolActionController>();
			basket.actionController.workingPlaces = new Vector3[0];
			basket.inboxState = State<AbstractState>(basket.gameObject, "inbox");
			basket.inhandsState = State<AbstractState>(basket.gameObject, "inhands");
			basket.gameObject.SetActive(true);
			basket.gatheredProducts.Add(new BaseProduct { _count = 3, _priceScale = 2, _fruitComponents = new List<ProductComponent> { new ProductComponent { componentType = FruitTypes.Tomato, count = 1 } } });
			// A neighbour's order of six carrots, four delivered at 7; an order with none delivered pays nothing.
			AdditionalQuestRenderer quests = FlowTests.Held<AdditionalQuestRenderer>("quests");
			QuestsService.instance.additionalQuestRenderer = quests;
			foreach (int delivered in new[] { 4, 0 })
			{
				BaseQuest quest = new BaseQuest(delivered, new QuestDescriptorData { action = new AvailableAction(ActionTypes.PutFruit, ToolTypes.Basket, ToolTypes.Basket), timesToComplete = 6 }, QuestCustomerTypes.Neighbor);
				// The private counter is set directly to the delivered count, 4 for the first
				// quest and 0 for the second.
				Set(quest, "_timesToCompleteCounter", delivered);
				quest.OnGameEvent(new GameEvent(GameEventTypes.Action, GameEventCategories.Action) { price = 7 });
				quest.view = quests.transform;
				quests.actionQuests.Add(quest);
			}
			// An idle factory holding two carrots.
			RecipeFactory factory = FlowTests.Held<RecipeFactory>("factory");
			RecipeFactorySlot carrots = new RecipeFactorySlot { fruit = FruitTypes.Carrot };
			carrots.count = 2;
			factory.model = new RecipeFactoryModel { slots = new List<RecipeFactorySlot> { carrots } };
			factory.productsRenderer = FlowTests.Held<FactoryProductsRenderer>("products");
			factory.productsRenderer.slots = new FactoryProductSlot[0];
			StatisticItem<RecipeFactory> factories = new StatisticItem<RecipeFactory>();
			factories.components.Add(factory);
			statistic.factories.Add(factories);
			// Each Level_Money change is recorded as new minus old, so the list holds the amount
			// of each payment in the order made.
			List<float> paid = new List<float>();
			GameProgressEventDispatcher.DigitalDataHandler record = (type, oldValue, newValue) => paid.Add(newValue - oldValue);
			GameService.instance.gameProgress.eventDispatcher[DigitalDataTypes.Level_Money] += record;
			// Read just before completion, so the expected time bonus uses the time left at the
			// moment the level ends.
			float timeLeft = 100 - GameService.instance.currentTime;

			try
			{
				workflow.LevelCompleted(true);
			}
			finally
			{
				GameService.instance.gameProgress.eventDispatcher[DigitalDataTypes.Level_Money] -= record;
			}

			Assert.Equal(5, paid.Count);
			Assert.Equal(timeLeft * 10, paid[0], 2);
			float[] rest = { 3 * 2, 5 * 3 * 2, 4 * 7, 7 * 2 };
			for (int i = 0; i < rest.Length; i++)
				Assert.Equal(rest[i], paid[i + 1], 2);
			// Completing the level also stops the countdown.
			Assert.False(GameService.instance.levelTimeController.started);
		}

		[Fact]
		public void StatisticsShowTheLevelAndTheMoneyBoxFillsAfterThePig()
		{
			// The diary and shop are opened first, so the test can see the level's end close them.
			// The level's money of 40 is added to the money box of 100, giving 140 in the profile
			// at once, while the box's label keeps 100 until the pig and its counter have run.
			GameWorkflow workflow = FlowTests.Level(LevelTypes.Level_1);
			// No countdown, so the 160 frames waited below cannot fail the level.
			GameService.instance.roofManager.levelTimeInSeconds = -1;
			NGUIStatisticLevelController statistic = StatisticsWindow();
			GuiManager gui = GuiService.instance.guiManager;
			// One frame lets the new windows start before they are opened.
			Frames(1);
			gui.guiDiaryManager.Open(false);
			gui.guiShopManager.Open(false);
			LevelData.allCrystals = 7;
			LevelData.achievementsCount = 2;
			LevelData.stars = 2;
			LevelData.money = 40;
			Progress.progressData.moneyBox = 100;
			// Ten frames let the money box label show the profile's 100 before the level ends.
			Frames(10);
			UILabel box = statistic.statisticMoneyBoxProfileData.label;
			Assert.Equal("100", box.text);

			workflow.LevelCompleted(true);
			Frames(160);

			Assert.False(gui.guiDiaryManager.isOpened);
			Assert.False(gui.guiShopManager.isOpened);
			Assert.True(gui.guiStatisticLevelManager.isOpened);
			Assert.True(Field<List<PanelByType>>(Field<NGUIPanelsController>(statistic, "uiController"), "panelsByType")[0].panel.enabled);
			Assert.Equal(new[] { "7", "40", "2", "stars 2" }, new[] { "uiLabelCrystals", "uiLabelBestMoney", "uiLabelAwards", "title" }.Select(f => Field<UILabel>(statistic, f).text));
			Assert.Equal("girl.2 dad.2", Field<UISprite>(statistic, "girl").spriteName + " " + Field<UISprite>(statistic, "dad").spriteName);
			Assert.Equal(new[] { true, true, false }, Field<UISprite[]>(statistic, "starsSprite").Select(s => s.enabled));
			Assert.True(Field<UIButtonDisabled>(statistic, "uiBtnOk").boxCollider.enabled);
			Assert.Equal(140f, Progress.progressData.moneyBox);
			Assert.Equal("100", box.text);

			Frames(75);
			Assert.Equal("140", box.text);
		}

		[Fact]
		public void StatisticsShowAllStarsEarnedAfterALevelWithFewer()
		{
			// Init is called twice on the same controller, first with one star, then with three.
			// All three sprites must end both enabled and active, so the second Init has to turn
			// back on any sprites the first left off.
			NGUIStatisticLevelController statistic = StatisticsWindow();
			Frames(1);
			LevelData.stars = 1;
			statistic.Init();

			LevelData.stars = 3;
			statistic.Init();

			Assert.Equal(new[] { true, true, true }, Field<UISprite[]>(statistic, "starsSprite").Select(s => s.enabled && s.gameObject.activeSelf));
		}
	}
}
