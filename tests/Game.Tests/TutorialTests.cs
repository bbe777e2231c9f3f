/*
 * Drives tutorial steps through a level scene built in code and advanced a set number of frames.
 * Level installs an inactive GameWorkflow, the GUI managers, the tutorial manager and renderer,
 * two target controllers and a tutorial customer whose quest settings come from the given step
 * descriptors in order. Tests then adjust the scene, run Frames, and read quest state, arrow
 * flags, the guide character and the profile's record of finished tutorials. Tool, PlantAt and
 * ToolShelf build what prefabs would hold, and Put simulates putting down an item that follows the
 * mouse.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Tutorial steps as a level scene runs them: a tutorial customer offers them, the tutorial renderer
	/// points arrows and shows the helper character, controllers mark the targets.
	/// </summary>
	public class TutorialTests : QuestTest
	{
		private TutorialQuestRenderer _renderer;
		private TutorialController _seedBag;
		private TutorialController _can;
		private GuiShopManager _shop;
		/// <summary>
		/// Extra scene setup run at the end of Level's scene callback; it stays null unless a test
		/// sets it before calling Level, as the buy test does with ToolShelf.
		/// </summary>
		private Action<GameObject> _build;

		/// <summary>
		/// Registers prefabs under the arrow and guide names with the components the assertions
		/// read: a TutorialArrow, and an NPC whose replica child carries the label and a
		/// MovementController.
		/// </summary>
		public TutorialTests() : base("tutorial")
		{
			Host.CreatePrefab("tutorial.arrow.down.prefab", p => p.AddComponent<TutorialArrow>());
			Host.CreatePrefab("tutorial.npc.prefab", p =>
			{
				NPC npc = QuestsTests.Filled<NPC>(p);
				npc.replica = new GameObject("replica").AddComponent<NPCReplica>();
				npc.replica.transform.parent = p.transform;
				npc.replica.label = npc.replica.gameObject.AddComponent<UILabel>();
				npc.replica.gameObject.AddComponent<MovementController>();
			});
		}

		public override void Dispose()
		{
			Host.LoadScene("end");
			base.Dispose();
		}

		private static QuestDescriptorData Step(TutorialTypes type, GameEventTypes trigger)
		{
			// A trigger step that finishes when an event of the given type is fired with
			// OnActivate, as FireTrigger does; its description "step " + type is the text the
			// guide's label is expected to show, for example "step SeedToPot".
			return new QuestDescriptorData { questType = QuestTypes.Trigger, gameEventType = trigger, gameEventThrow = GameEventThrow.OnActivate, tutorialType = type, checkConstraints = true, description = "step " + type, prizes = new List<Prize>(), lot = new Lot() };
		}

		private static TutorialController Target(string name, TutorialTypes type)
		{
			// The controller names its own object as parent and lists exactly one tutorial type,
			// so only steps of that type are expected to mark it.
			GameObject go = new GameObject(name);
			TutorialController tc = go.AddComponent<TutorialController>();
			tc.parentObject = go;
			tc.tutorialTypes = new List<TutorialTypes> { type };
			return tc;
		}

		private static void FireTrigger(GameEventTypes type)
		{
			// Category Trigger and throw OnActivate match what Step puts into each descriptor.
			GameService.instance.gameProgress.eventDispatcher.FireEvent(new GameEvent(type, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction()));
		}

		/// <summary>
		/// A level with its GUI windows, the tutorial manager and renderer, a seed bag and a can that
		/// tutorial steps point at, and a tutorial customer offering steps.
		/// </summary>
		private QuestManager Level(params QuestDescriptorData[] steps)
		{
			// The object is inactive when GameWorkflow is added, so Unity holds back its Awake and
			// OnEnable while GameService still holds it and tests can set its private flags.
			GameObject flow = new GameObject("workflow");
			flow.SetActive(false);
			GameService.instance.gameWorkflow = flow.AddComponent<GameWorkflow>();
			return QuestsTests.Scene(go =>
			{
				GuiManager gui = go.AddComponent<GuiManager>();
				GuiService.instance.guiManager = gui;
				_shop = gui.guiShopManager = go.AddComponent<GuiShopManager>();
				_shop.targetWindow = new GameObject("shop window").transform;
				go.AddComponent<GuiDiaryManager>().targetWindow = new GameObject("diary window").transform;
				go.AddComponent<TutorialManager>();
				_renderer = go.AddComponent<TutorialQuestRenderer>();
				_renderer.arrowSettings = new TutorialArrowSettings();
				_seedBag = Target("seed bag", TutorialTypes.SeedToPot);
				_can = Target("can", TutorialTypes.UseCan);
				TutorialQuestCustomer customer = go.AddComponent<TutorialQuestCustomer>();
				customer._uid = 5;
				// The right side with the OK button is what the first test checks: an active
				// okButton and a guide sprite mirrored to a negative x scale.
				customer.npcSettings = new[] { new TutorialNPCSettings { npcSide = NPCSide.Right, showOkButton = true } };
				// Settings keep the order of steps, so questSettings[i] belongs to steps[i], which
				// the extra-check test relies on.
				customer.questSettings = Array.ConvertAll(steps, s => QuestsTests.Settings(QuestsTests.Descriptor(go, s)));
				if (_build != null)
				{
					_build(go);
				}
			});
		}

		[Fact]
		public void StepPointsAnArrowAtItsTargetShowsTheGuideAndIsRecordedWhenDone()
		{
			QuestManager manager = Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan));
			Frames(8);
			BaseQuest step = manager.GetQuest(0);
			Assert.Equal(QuestStates.Started, step.state);

			// Only the seed bag lists SeedToPot, so the arrow goes to it and is parented to its
			// object, while the can gets none.
			Assert.True(_seedBag.isArrowShown && _seedBag.isArrowVisible);
			Assert.Same(_seedBag.gameObject, _seedBag.goArrow.transform.parent.gameObject);
			Assert.False(_can.isArrowShown);
			// While the step runs, the lock lets through its own target and holds back the can;
			// once the step is done the can passes too.
			Assert.True(QuestsService.instance.CheckTutorialLock(_seedBag));
			Assert.False(QuestsService.instance.CheckTutorialLock(_can));

			NPC npc = _renderer.npc;
			Assert.True(_renderer.npcVisible && _renderer.goNPC.activeSelf);
			Assert.Equal("step SeedToPot", npc.replica.label.text);
			Assert.True(npc.okButton.activeSelf);
			Assert.True(npc.spriteNPC.transform.localScale.x < 0);

			// The fired event matches the step's trigger, so two frames are enough for completion
			// to reach the profile, the arrow and the guide.
			FireTrigger(GameEventTypes.FullCan);
			Frames(2);
			Assert.True(step.completed);
			Assert.True(GameService.instance.gameProgress.profile.profileProgress.IsTutorialComlpleted(TutorialTypes.SeedToPot));
			Assert.False(_seedBag.isArrowShown || _seedBag.isArrowVisible);
			Assert.False(_renderer.goNPC.activeSelf);
			Assert.True(QuestsService.instance.CheckTutorialLock(_can));
		}

		[Fact]
		public void GuideHidesWhileTheShopIsOpen()
		{
			Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan));
			Frames(8);
			Assert.True(_renderer.npcVisible);

			// Opening and closing the shop changes npcVisible at once, with no frames in between.
			_shop.Open();
			Assert.False(_renderer.npcVisible);
			_shop.Close();
			Assert.True(_renderer.npcVisible);
		}

		[Fact]
		public void FinishedTutorialIsSkippedAndTheNextStepTakesTheSlot()
		{
			// With SeedToPot already recorded in the profile, its descriptor is passed over, so
			// UseCan starts at index 0 and no quest fills index 1.
			GameService.instance.gameProgress.profile.profileProgress.CompleteTutorial(TutorialTypes.SeedToPot);
			QuestManager manager = Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan), Step(TutorialTypes.UseCan, GameEventTypes.Drying));
			Frames(8);
			BaseQuest step = manager.GetQuest(0);
			Assert.Equal(TutorialTypes.UseCan, step.data.tutorialType);
			Assert.Null(manager.GetQuest(1));
			Assert.True(_can.isArrowVisible);
			Assert.False(_seedBag.isArrowShown);
		}

		[Fact]
		public void NoStepStartsWhileABriefPlays()
		{
			QuestManager manager = Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan));
			// While the workflow's private brief flag is true, eight frames pass without any step
			// starting; clearing it lets the same step start.
			Set(GameService.instance.gameWorkflow, "_isBriefPlaying", true);
			Frames(8);
			Assert.Null(manager.GetQuest(0));
			Set(GameService.instance.gameWorkflow, "_isBriefPlaying", false);
			Frames(8);
			Assert.NotNull(manager.GetQuest(0));
		}

		[Fact]
		public void TutorialFinishedOnLevelOneIsNotOfferedOnLevelTwo()
		{
			// Completion is recorded while Level_1 is current and the level then switches to
			// Level_2, so the step is expected to stay finished there and not be offered.
			ProfileProgress progress = GameService.instance.gameProgress.profile.profileProgress;
			progress.roofProgress.levelUid = LevelTypes.Level_1;
			progress.CompleteTutorial(TutorialTypes.SeedToPot);
			progress.roofProgress.levelUid = LevelTypes.Level_2;
			QuestManager manager = Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan));
			Frames(8);
			Assert.Null(manager.GetQuest(0));
		}

		[Fact]
		public void ControllersRegisterPerTutorialType()
		{
			Add<TutorialManager>("tutorials");
			TutorialController both = Target("pot", TutorialTypes.SeedToPot);
			both.AddTutorial(TutorialTypes.UseCan);
			TutorialController can = Target("can", TutorialTypes.UseCan);
			// One frame lets the controllers register with the manager.
			Frames(1);

			// A controller that adds a second type is listed under both types, and lists keep
			// creation order; a type that nobody registered gives null rather than an empty list.
			Assert.Equal(new[] { both, can }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseCan));
			Assert.Equal(new[] { both }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.SeedToPot));
			Assert.Null(TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseHoe));
			// Destroy takes effect at the end of the frame, so the lists are checked only after
			// one more frame.
			UnityEngine.Object.Destroy(both.gameObject);
			Frames(1);
			Assert.Equal(new[] { can }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseCan));
		}

		/// <summary>
		/// A tool as its prefab holds it: the action controller and the in-box and in-hands states.
		/// </summary>
		internal static T Tool<T>(string name) where T : Tool
		{
			GameObject go = new GameObject(name);
			// The object stays inactive while the controller and both states are added and set,
			// and becomes active only once all fields are filled.
			go.SetActive(false);
			T tool = go.AddComponent<T>();
			tool.actionController = go.AddComponent<ActionController>();
			tool.actionController.workingPlaces = new Vector3[0];
			tool.inboxState = go.AddComponent<TimeState>();
			tool.inhandsState = go.AddComponent<TimeState>();
			go.SetActive(true);
			return tool;
		}

		[Fact]
		public void ExtraChecksHoldAStepUntilTheCanIsFullAndMarkBoughtSoil()
		{
			QuestDescriptorData useCan = Step(TutorialTypes.UseCan, GameEventTypes.Drying);
			QuestDescriptorData buySoil = Step(TutorialTypes.BuySoil, GameEventTypes.NeedSoil);
			QuestManager manager = Level(useCan, buySoil);
			Can can = Tool<Can>("can");
			can.capacity = 3;
			Tool<Soil>("soil");
			// Both checks are attached to the can's object: FullCan holds UseCan back until the
			// can is full, and BuySoil is satisfied here because a Soil tool is present.
			AdditionalTutorialIf full = can.gameObject.AddComponent<AdditionalTutorialIf>();
			full.type = AdditionalTutorialIf.Types.FullCan;
			AdditionalTutorialIf soil = can.gameObject.AddComponent<AdditionalTutorialIf>();
			soil.type = AdditionalTutorialIf.Types.BuySoil;
			QuestCustomer customer = UnityEngine.Object.FindObjectOfType<TutorialQuestCustomer>();
			customer.questSettings[0].questDescriptor.additionalIf = full;
			customer.questSettings[1].questDescriptor.additionalIf = soil;

			// BuySoil is recorded as completed without ever starting, and UseCan waits, so no
			// quest sits at index 0.
			Frames(8);
			Assert.Null(manager.GetQuest(0));
			Assert.True(GameService.instance.gameProgress.profile.profileProgress.IsTutorialComlpleted(TutorialTypes.BuySoil));
			// Setting filled to the capacity, 3, meets the FullCan check, and within 40 frames
			// UseCan takes index 0.
			can.filled = 3;
			Frames(40);
			Assert.Equal(TutorialTypes.UseCan, manager.GetQuest(0).data.tutorialType);
		}

		[Fact]
		public void DragStepMovesTheArrowToTheTargetAndCountsOnlyADropOnIt()
		{
			QuestDescriptorData drag = Step(TutorialTypes.DnD, GameEventTypes.FullCan);
			drag.questType = QuestTypes.DnD;
			drag.showTargets = true;
			QuestManager manager = Level(drag);
			TutorialController item = Target("soil bag", TutorialTypes.DnD);
			TutorialController pot = Target("pot", TutorialTypes.None);
			// With showTargets set, the object tagged DnDTarget is where the arrow moves while the
			// item is dragged.
			pot.tag = "DnDTarget";
			pot.transform.position = new Vector3(100, 0, 0);
			Frames(8);
			BaseQuest step = manager.GetQuest(0);
			Assert.True(item.isArrowVisible);

			// The start of a drag takes the arrow off the item and shows it on the target.
			GameService.instance.onDnDChange(true, item);
			Assert.False(item.isArrowShown);
			Assert.True(pot.isArrowVisible);
			// A drop at x 40, well away from the pot at x 100, does not count and puts the arrow
			// back on the item.
			item.transform.position = new Vector3(40, 0, 0);
			GameService.instance.onDnDChange(false, item);
			Assert.Equal(0, step.timesToCompleteCounter);
			Assert.True(item.isArrowVisible);
			Assert.False(pot.isArrowShown);

			GameService.instance.onDnDChange(true, item);
			// A drop at (110, 10), next to the pot, counts once.
			item.transform.position = new Vector3(110, 10, 0);
			GameService.instance.onDnDChange(false, item);
			Assert.Equal(1, step.timesToCompleteCounter);
		}

		/// <summary>
		/// A plant with the tutorial controller its prefab holds (marked by ID, tens digit given) whose
		/// state machine starts in the first of stages, each waiting for its tool.
		/// </summary>
		private static Plant PlantAt(string name, int targetID, params PlantStateTypes[] stages)
		{
			TutorialController tc = Target(name, TutorialTypes.UseCan);
			// Marking by ID makes the arrow follow targetID, whose last digit the plant sets while
			// a stage waits for a tool.
			tc.targetType = TutorialArrowTargetTypes.ID;
			tc.targetID = targetID;
			Plant plant = tc.gameObject.AddComponent<Plant>();
			plant.spriteStatusIcon = Child<tk2dAnimatedSprite>(plant.gameObject, "icon");
			plant.spriteStatusIcon.collection = plant.spriteStatusIcon.gameObject.AddComponent<tk2dSpriteCollectionData>();
			plant.spriteStatusIcon.collection.spriteDefinitions = Array.ConvertAll(new[] { "ico-2-0000", "ico-5-0000", "hoe2", "icon_meshok" }, n => new tk2dSpriteDefinition { name = n });
			// Each listed stage gets the same settings and empty animation and effect settings, so
			// the plant differs only in the order of its stage types.
			plant.model.stateManager.stateDescriptors = new List<PlantStateDescriptor>(Array.ConvertAll(stages, t => new PlantStateDescriptor
			{
				stateType = t, _stateSettings = new StateSettings { duration = -1f, timesToComplete = 1 },
				_animationSettings = new PlantAnimationSettings(), _effectSettings = new PlantEffectSettings { _effectPosition = new Position() }
			}));
			// Activation enters the first listed stage, which sets the ID mark before the plant is
			// returned.
			plant.model.stateManager.Activate();
			return plant;
		}

		[Fact]
		public void StepMarkedByIDPointsAtThePlantInTheStateItNeeds()
		{
			QuestDescriptorData water = Step(TutorialTypes.UseCan, GameEventTypes.FullCan);
			water.targetType = TutorialArrowTargetTypes.ID;
			// ID 21 is what a plant built with 20 carries while it needs water.
			water.targetID = 21;
			Level(water);
			Add<TicketManager>("tickets");
			TutorialController ripe = PlantAt("ripe plant", 20, PlantStateTypes.GatherFruit).GetComponent<TutorialController>();
			TutorialController thirsty = PlantAt("thirsty plant", 20, PlantStateTypes.NeedWater).GetComponent<TutorialController>();
			Frames(8);

			// The ripe plant built with 20 carries 22 while it waits to be gathered, so it does
			// not match 21; the thirsty plant carries 21 and gets the arrow.
			Assert.Equal(22, ripe.targetID);
			Assert.True(thirsty.isArrowVisible);
			Assert.False(ripe.isArrowShown);
			// The can lists UseCan but is not marked by ID, so a step that targets ID 21 passes it
			// over.
			Assert.False(_can.isArrowShown);
		}

		[Fact]
		public void ActionStepMarkedByIDPassesOverATargetWithNoActions()
		{
			QuestDescriptorData water = Step(TutorialTypes.UseCan, GameEventTypes.FullCan);
			water.questType = QuestTypes.Action;
			water.action = new AvailableAction(ActionTypes.UseTool, ToolTypes.Can, ToolTypes.None);
			water.checkTutorialAction = true;
			water.targetType = TutorialArrowTargetTypes.ID;
			water.targetID = 40;
			QuestManager manager = Level(water);
			// The sign matches both type and ID, but it has no actions for the Action step to
			// check, so the step starts and the sign gets no arrow.
			TutorialController sign = Target("sign", TutorialTypes.UseCan);
			sign.targetType = TutorialArrowTargetTypes.ID;
			sign.targetID = 40;
			Frames(8);

			Assert.Equal(QuestStates.Started, manager.GetQuest(0).state);
			Assert.False(sign.isArrowShown);
			// Any exception thrown in the frames above would have been gathered in
			// Host.exceptions.
			Assert.Empty(Host.exceptions);
		}

		[Theory]
		[InlineData(PlantStateTypes.NeedWater, 31)]
		[InlineData(PlantStateTypes.GatherFruit, 32)]
		[InlineData(PlantStateTypes.Weed, 33)]
		[InlineData(PlantStateTypes.NeedSoil, 34)]
		public void APlantMarksTheLastDigitOfItsTargetWhileItWaitsForItsTool(PlantStateTypes stage, int marked)
		{
			Add<TicketManager>("tickets");
			// Grow follows the stage under test, so completing that stage shows the mark being
			// cleared.
			Plant plant = PlantAt("plant", 30, stage, PlantStateTypes.Grow);
			TutorialController tc = plant.GetComponent<TutorialController>();
			// With 30 as the tens value, NeedWater gives 31, GatherFruit 32, Weed 33 and NeedSoil
			// 34.
			Assert.Equal(marked, tc.targetID);

			// Once the plant moves to Grow, which waits for no tool, the ID goes back to the bare
			// 30.
			plant.model.stateManager.currentState.ForceComplete();
			Frames(1);
			Assert.Equal(PlantStateTypes.Grow, plant.model.stateManager.currentState.stateDescriptor.stateType);
			Assert.Equal(30, tc.targetID);
		}

		/// <summary>
		/// The shop's tool shelf, its item prefab (with the tutorial controller a shop item holds) and
		/// the bought item's prefab, which follows the mouse until it is put down.
		/// </summary>
		internal static void ToolShelf(GameObject go, ProductBuyDescriptor pbd)
		{
			// The scene is expected to hold an object named shop with a ShopManager and a
			// PriceManager; it gets the tools shelf only and pbd as its one product.
			GameObject shop = GameObject.Find("shop");
			shop.GetComponent<ShopManager>().shelfs = new[] { ShelfTypes.Tools };
			shop.GetComponent<PriceManager>().productsToBuy = new[] { pbd };
			shop.AddComponent<ShopRenderer>();
			go.AddComponent<SoundManager>();
			// A camera tagged MainCamera and a GUI dispatcher with a roof object are created for
			// the shop and for the bought items, which later appear as children of the GUI
			// manager's roof.
			Child<Camera>(null, "camera").tag = "MainCamera";
			Add<GuiDispatcher>("gui.dispatcher").roof = new GameObject("roof");
			ShopShelf shelf = Child<ShopShelf>(null, "shelf.tools");
			shelf.gameObject.AddComponent<UITable>();
			shelf.shelfType = ShelfTypes.Tools;
			shelf.uiDraggablePanel = shelf.gameObject.AddComponent<UIDraggablePanel>();
			Host.CreatePrefab("shop.item.prefab", p =>
			{
				p.AddComponent<BoxCollider>();
				p.AddComponent<MouseDispatcher>();
				// The shop item's private cached transform is cleared through reflection after the
				// item is filled.
				Set(QuestsTests.Filled<ShopItem>(p), "_cachedTransform", null);
				p.AddComponent<SharedData>().lot = new Lot(pbd.lot);
				TutorialController tc = Child<TutorialController>(p, "tutorial");
				tc.parentObject = p;
				tc.tutorialTypes = new List<TutorialTypes>();
			});
			// The bought item's prefab name is the product name followed by " Prefab", so "Hoe
			// Prefab" for the hoes below.
			Host.CreatePrefab(pbd.name + " Prefab", p =>
			{
				p.AddComponent<MouseDispatcher>();
				p.AddComponent<MouseFollowingController>();
				p.AddComponent<SharedData>().lot = new Lot(pbd.lot);
			});
		}

		[Fact]
		public void BuyStepLeadsTheBoughtItemsFromPlaceToPlace()
		{
			// A group of two hoes together with timesToComplete 2 means one purchase gives two
			// items, each to be put on its own place.
			Lot hoes = new Lot { objectType = ShelfTypes.Tools, toolType = ToolTypes.Hoe, groupCount = 2 };
			QuestDescriptorData buy = Step(TutorialTypes.BuyHoe, GameEventTypes.Buy);
			buy.questType = QuestTypes.Buy;
			buy.lot = hoes;
			buy.shopShelf = ShelfTypes.Tools;
			buy.timesToComplete = 2;
			buy.showTargets = true;
			buy.targetTagName = "HoePlace";
			_build = go => ToolShelf(go, new ProductBuyDescriptor { name = "Hoe", title = "Hoe", price = 10, lot = hoes });
			QuestManager manager = Level(buy);
			// The step appears half a second after it is offered, which the 30 frames after the
			// lot is added allow for.
			UnityEngine.Object.FindObjectOfType<TutorialQuestCustomer>().questSettings[0].appearTime = 0.5f;
			// Places tagged HoePlace sit at x 100 and x 200; the step's targetTagName makes them
			// its targets in that order.
			TutorialController[] places = { Target("place 1", TutorialTypes.BuyHoe), Target("place 2", TutorialTypes.BuyHoe) };
			for (int i = 0; i < 2; i++)
			{
				places[i].tag = "HoePlace";
				places[i].transform.position = new Vector3(100 * (i + 1), 0, 0);
			}
			// 100 in money covers the price of 10.
			GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money = 100;
			Frames(1);
			ShopItem item = ShopService.instance.shopManager.AddLot(ShelfTypes.Tools, new Lot(hoes)).shopItem;
			Frames(30);
			BaseQuest step = manager.GetQuest(0);
			TutorialController itemArrow = item.sharedData.tutorialController;
			Assert.True(itemArrow.isArrowVisible);
			Assert.False(places[0].isArrowShown);

			// Clicking the shop item buys it: the arrow leaves the item and moves to the first
			// place only.
			UICamera.Click(item.gameObject);
			Frames(1);
			Assert.False(itemArrow.isArrowVisible);
			Assert.True(places[0].isArrowVisible);
			Assert.False(places[1].isArrowShown);

			Transform roof = GuiService.instance.guiManager.roof.transform;
			// Putting the first hoe at (105, 5), next to place 1, marks that place as done and
			// moves the arrow to place 2, with both hoes still under the roof.
			Put(roof.GetChild(0), new Vector3(105, 5, 0));
			Assert.True(places[0].IsExecutedTutorial(TutorialTypes.BuyHoe));
			Assert.False(places[0].isArrowVisible);
			Assert.True(places[1].isArrowVisible);
			Assert.Equal(2, roof.childCount);

			// Clicking the second hoe with -2 cancels the purchase: both hoes leave the roof,
			// place 1 is no longer done and the arrow returns to the shop item.
			UICamera.Click(roof.GetChild(1).gameObject, -2);
			Frames(1);
			Assert.Equal(0, roof.childCount);
			Assert.False(places[0].IsExecutedTutorial(TutorialTypes.BuyHoe));
			Assert.False(places[0].isArrowVisible || places[1].isArrowVisible);
			Assert.True(itemArrow.isArrowVisible);

			UICamera.Click(item.gameObject);
			Frames(1);
			Assert.True(places[0].isArrowVisible);
			Put(roof.GetChild(0), new Vector3(105, 5, 0));
			Assert.True(places[1].isArrowVisible);

			// At (100, 100) no place is near, so the hoe keeps following the mouse and the
			// transaction stays open.
			Put(roof.GetChild(1), new Vector3(100, 100, 0));
			Assert.True(roof.GetChild(1).GetComponent<MouseFollowingController>().enabled);
			Assert.True(ShopService.instance.shopManager.transaction.isOpen);
			// Putting the hoe on place 2 at x 200 closes the transaction and brings the count to
			// 2, which completes the step.
			Put(roof.GetChild(1), new Vector3(200, 0, 0));
			Frames(2);
			Assert.False(ShopService.instance.shopManager.transaction.isOpen);
			Assert.False(places[1].isArrowShown);
			Assert.Equal(2, step.timesToCompleteCounter);
			Assert.True(step.completed);
			Assert.Empty(Host.exceptions);
		}

		/// <summary>
		/// The player puts the item following the mouse down at position.
		/// </summary>
		private static void Put(Transform item, Vector3 position)
		{
			// The click at the new position is taken as putting the item down there, and the one
			// frame lets the change settle before the caller asserts.
			item.position = position;
			UICamera.Click(item.gameObject);
			Frames(1);
		}
	}
}
