/*
 * These tests build small roof scenes from real game components and drive them through simulated
 * input (UICamera.Click and Deliver, SendMessage) and frame advances. They then assert on the
 * character's task queue, the tools' fill counts, state flows, money and the game events raised.
 * The helpers in the first regions assemble reusable pieces: a tool with its in-box and in-hands
 * states, a plant prefab with timed stages, a pot and a buy lift. Tests call these helpers inside
 * the callback given to Roof. The fields _basket, _lifts, _pot and _buyLift are only set by those
 * helpers, so a test must call its helper before reading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Service;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Service.ActionTypes;

namespace Game.Tests
{
	/// <summary>
	/// Core play, selling and lifts, animal stock. Each test builds the roof as the level scene holds it:
	/// managers, the character, tools in their box and objects to work on, with their real components.
	/// </summary>
	public class PlayTests : RoofTest
	{
		#region The roof

		/// <summary>A tool offering TakeTool in its box; in the hands PutTool and the given actions, repeatable.</summary>
		private static T Tool<T>(GameObject box, params ActionTypes[] uses) where T : Tool
		{
			// HaulmBasket is the one class mapped by hand, to ToolTypes.Hoe. Every other tool
			// class name is parsed as a ToolTypes member, so Basket gives ToolTypes.Basket and Can
			// gives ToolTypes.Can. Enum.Parse throws ArgumentException for a class name with no
			// matching member.
			var type = typeof(T) == typeof(HaulmBasket) ? ToolTypes.Hoe : (ToolTypes)Enum.Parse(typeof(ToolTypes), typeof(T).Name);
			var tool = Child<T>(box, type.ToString());
			var go = tool.gameObject;
			var controller = go.AddComponent<ToolActionController>();
			// Controllers here always get a non-null empty array of working places, the same
			// pattern used for every target built in this file.
			controller.workingPlaces = new Vector3[0];
			// The tool's flow is a two-state loop: the in-box state offers TakeTool and leads into
			// the composed in-hands state. PutTool inside in-hands leads back to the in-box state.
			var inbox = Condition<ConditionState>(go, TakeTool, type, controller);
			var inhands = Child<ComposeState>(go, "inhands");
			inhands.gameEvents = new GameEvent[0];
			var put = Condition<ConditionState>(inhands.gameObject, PutTool, type, controller);
			put.nextState = inbox;
			// Each use gets 1000 as the last Condition argument, which neither TakeTool nor
			// PutTool gets. The group tests show that a condition given 3 needs three ApplyAction
			// calls, so 1000 keeps each use available for any realistic number of uses.
			foreach (ActionTypes use in uses)
			{
				Condition<ConditionState>(inhands.gameObject, use, type, controller, 1000);
			}
			// This link is set only after the uses are added. Together with the put state's link
			// it closes the take/put cycle that the tests rely on when they put a tool back in its
			// box.
			inbox.nextState = inhands;
			controller.stateManager = Flow(go, inbox, inhands);
			// Every tool gets a SharedData whose lot is on the Tools shelf. The seed tutorial test
			// reaches the tool's tutorial controller through its sharedData.
			go.AddComponent<SharedData>().lot = new Lot { objectType = ShelfTypes.Tools };
			tool.actionController = controller;
			tool.inboxState = inbox;
			tool.inhandsState = inhands;
			tool.toolType = type;
			// Seeds go into the first hand and all other tools into the second. That is why the
			// tool tests read playerHands[1] for the basket.
			tool.hand = type == ToolTypes.Seed ? Hands.First : Hands.Second;
			return tool;
		}

		/// <summary>The plant prefab a seed names: a tomato driven by its timed stages (PlantStateManager).</summary>
		private static void PlantPrefab(string name, params PlantStateDescriptor[] stages)
		{
			// The prefab is registered under the given name. Planted passes "plant.tomato", which
			// is also the name it stores in the seed's plantPrefabName, so planting finds this
			// prefab.
			Host.CreatePrefab(name, go =>
			{
				var plant = go.AddComponent<Plant>();
				plant.fruit = FruitTypes.Tomato;
				// The status icon gets four frames. The growth test expects frame index 1 to be
				// shown once the plant reaches its second stage.
				plant.spriteStatusIcon = Sprite<tk2dAnimatedSprite>(go, "icon", "ico-2-0000", "ico-5-0000", "hoe2", "icon_meshok");
				plant.spriteWeed = Sprite<tk2dSprite>(go, "weed");
				plant.model.fruitType = FruitTypes.Tomato;
				// The stages are copied into a new list, so callers can reuse the static _tomato
				// array without it being changed through the plant.
				plant.model.stateManager.stateDescriptors = new List<PlantStateDescriptor>(stages);
				PlantController(plant).DEVExp = true;
			});
		}

		/// <summary>The plant's controller and model, as the plant prefabs hold them.</summary>
		private static PlantActionController PlantController(Plant plant)
		{
			var controller = plant.gameObject.AddComponent<PlantActionController>();
			controller._plant = plant;
			controller.workingPlaces = new Vector3[0];
			// The chained assignment gives all four state lists the same empty array.
			controller.useCanStates = controller.useHoeStates = controller.useSoilStates = controller.gatherFruitsStates = new ConditionState[0];
			plant.gameObject.AddComponent<PlantDataModel>();
			return controller;
		}

		/// <summary>A pot on the roof: free until a seed is planted, then used until it is reset.</summary>
		private static PotActionController PotObject(Vector3 position)
		{
			var go = new GameObject("pot");
			go.transform.position = position;
			go.AddComponent<MouseDispatcher>();
			// The MouseDispatcher is added before Pot builds the rest of the pot, so clicks on the
			// pot object can be delivered by UICamera.
			return Pot(go).GetComponent<PotActionController>();
		}

		/// <summary>
		/// The list's Add is subscribed to the dispatcher for one category, so events raised after
		/// this call are appended in order. The subscription is never removed, so the list keeps
		/// collecting until the scene is torn down.
		/// </summary>
		private static List<GameEvent> Listen(GameEventCategories category)
		{
			var events = new List<GameEvent>();
			GameService.instance.gameProgress.eventDispatcher[category] += events.Add;
			return events;
		}

		#endregion

		#region The character and its task queue

		/// <summary>
		/// These are filled by Lifts and read by the character tests. They stay null in tests that
		/// don't call it.
		/// </summary>
		private ActionController[] _lifts;
		private Basket _basket;

		/// <summary>Three sell lifts and a basket of three tomatoes in the hand.</summary>
		private void Lifts(bool level = false)
		{
			// Lifts are spaced 100 apart on x at height 200: lift i sits at (100·i, 200). Each has
			// its own Sell target controller.
			Roof(() =>
			{
				_basket = Tool<Basket>(new GameObject("toolbox"), Sell);
				_lifts = new ActionController[3];
				for (int i = 0; i < 3; i++)
				{
					_lifts[i] = Target<ActionController>("lift." + i, new Vector3(100f * i, 200f), Sell, ToolTypes.Basket, ActionControllerTypes.Sell);
				}
			}, false, level);
			// Capacity is set only after Roof has run the callback, because _basket is assigned
			// inside it. Every Lifts test then starts with three tomatoes in a basket of capacity
			// nine in the hand.
			_basket.basketCapacity = 9;
			Take(_basket);
			_basket.AddProduct(FruitTypes.Tomato, 3);
		}

		/// <summary>
		/// Only icons active in the hierarchy count, so an inactive TaskIcon left in the scene does
		/// not affect the assertions on icon numbers.
		/// </summary>
		private static List<TaskIcon> Icons { get { return Object.FindObjectsOfType(typeof(TaskIcon)).OfType<TaskIcon>().Where(i => i.gameObject.activeInHierarchy).ToList(); } }

		[Fact]
		public void TappingTheLiftQueuesWalkAndWorkWithANumberIconAndTheSalePaysTheBasket()
		{
			// A tap on the middle lift at (100, 200) queues one task. The test expects the
			// character to stand at (100, 180) after the walk.
			Lifts();
			var added = Listen(GameEventCategories.Task);
			UICamera.Click(_lifts[1].gameObject);

			Assert.Single(_character.workingTasks);
			Assert.Single(added);
			Assert.Equal(GameEventTypes.AddTask, added[0].gameEventType);
			Assert.Equal(1, Icons.Single().number);
			// After 20 frames the character has arrived but the basket still holds 3. After
			// another 20 frames the sale is done, the basket is empty and money has gone from 100
			// to 108.
			Frames(20);
			Assert.Equal(3, _basket.filled);
			Assert.Equal(new Vector2(100f, 180f), (Vector2)_character.transform.position);
			Frames(20);
			Assert.Equal(0, _basket.filled);
			Assert.Empty(_basket.gatheredProducts);
			Assert.Equal(100f + 8f, Money);
			Assert.Empty(_character.workingTasks);
			Assert.Empty(Icons);
		}

		/// <summary>The level is loaded as the map's card loads it, and its first quest opens the diary.</summary>
		[Fact]
		public void OnceTheFirstQuestsDiaryIsClosedARightClickAbortsTheWholeQueue()
		{
			// Lifts(true) loads the level, whose first quest opens the diary. Play mode is only
			// checked once the diary is closed through its OK button.
			Lifts(true);
			var diary = Add<GuiDiaryManager>("diary");
			diary.targetWindow = new GameObject("diary window").transform;
			var ok = diary.targetWindow.gameObject.AddComponent<NGUIDiaryController>();
			// The diary controller's guiManager is set by name before the first frame, so that
			// pressing OK reaches the GUI service's manager.
			Set(ok, "guiManager", GuiService.instance.guiManager);
			Frames(1);
			GuiService.instance.guiManager.OnDiary();
			UICamera.Deliver(ok.gameObject, "OnOkPressed");
			Assert.Equal(GameModes.Play, GameService.instance.mode);

			// Two taps queue two tasks and show two number icons. The right click then aborts the
			// whole queue.
			UICamera.Click(_lifts[1].gameObject);
			UICamera.Click(_lifts[2].gameObject);
			Assert.Equal(2, Icons.Count);
			// The -2 is passed as the touch id, which NGUI uses for the right mouse button.
			UICamera.Click(_lifts[0].gameObject, -2);
			// After 60 frames no task or icon remains and the basket still holds 3, so no sale
			// happened.
			Frames(60);
			Assert.Empty(_character.workingTasks);
			Assert.Empty(Icons);
			Assert.Equal(3, _basket.filled);
		}

		[Fact]
		public void DraggingAcrossObjectsQueuesTheWorkOnEach()
		{
			Lifts();
			var changes = new List<bool>();
			// Each multi-action change is recorded by its new value. The drag should switch
			// multi-action on once and off once.
			ActionsService.instance.multiactionController.onMultiactionChanged += (o, n) => changes.Add(n);
			// Pressing on lift 0, dragging, hovering lifts 1 and 2 and releasing over lift 2
			// should queue the three lifts in the order the pointer crossed them.
			UICamera.Deliver(_lifts[0].gameObject, "OnPress", true);
			UICamera.Deliver(_lifts[0].gameObject, "OnDrag", Vector2.one);
			UICamera.Deliver(_lifts[1].gameObject, "OnHover", true);
			UICamera.Deliver(_lifts[2].gameObject, "OnHover", true);
			UICamera.Deliver(_lifts[2].gameObject, "OnPress", false);
			Assert.Equal(new[] { true, false }, changes);
			Assert.Equal(new[] { _lifts[0], _lifts[1], _lifts[2] }, _character.workingTasks.ConvertAll(t => t.targetActionController));
		}

		[Fact]
		public void TappingAnObjectWithoutSharedDataQueuesItsWork()
		{
			ActionController bench = null;
			Roof(() =>
			{
				bench = Target<ActionController>("bench", new Vector3(100f, 200f), Sell, ToolTypes.Basket, ActionControllerTypes.Sell);
				// The SharedData added with the target is destroyed at once, so the tap has to
				// work on a controller that has no SharedData.
				Object.DestroyImmediate(bench.GetComponent<SharedData>());
			});
			UICamera.Deliver(bench.gameObject, "OnPress", true);
			UICamera.Deliver(bench.gameObject, "OnPress", false);
			Assert.Equal(new[] { bench }, _character.workingTasks.ConvertAll(t => t.targetActionController));
		}

		[Fact]
		public void AnIdleCharacterIsSavedAndLoadedWithoutATask()
		{
			Roof();
			// _isSavable is set by name so that OnSaveScene writes the character into the memento.
			// The load then reads the same memento back.
			Set(_character, "_isSavable", true);
			Memento memento = new Memento("player", 1);
			_character.OnSaveScene(memento);

			_character.OnLoadScene(memento);
			// A loaded idle character is checked one frame after the load, and must have an empty
			// task queue.
			Frames(1);
			Assert.Empty(_character.workingTasks);
		}

		[Fact]
		public void ClickingTheGroundWalksThereWithoutWork()
		{
			GameObject ground = null;
			Roof(() =>
			{
				ground = new GameObject("ground");
				ground.AddComponent<MouseDispatcher>();
				ground.AddComponent<BackgroundActionController>().workingPlaces = new Vector3[0];
				// ClickRedirecter is internal to the game; the scene has it on the roof's decorations.
				Child<Transform>(ground, "chimney").gameObject.AddComponent(typeof(Plant).Assembly.GetType("ClickRedirecter"));
			});
			// The mouse position is set before the click, because the walk target is the world
			// point under screen position (300, 120).
			Input.mousePosition = new Vector3(300f, 120f);
			UICamera.Deliver(ground.transform.Find("chimney").gameObject, "OnClick");
			// After 30 frames the character stands on that world point and no work task is queued.
			Frames(30);
			Assert.Empty(_character.workingTasks);
			Assert.Equal((Vector2)Camera.main.ScreenToWorldPoint(new Vector3(300f, 120f)), (Vector2)_character.transform.position);
		}

		/// <summary>
		/// Corners are given as left, top, right and bottom with y growing upwards. For example,
		/// Area(nav, 0, 100, 100, 0) covers x 0..100 and y 0..100.
		/// </summary>
		private static AreaWaypoint Area(GameObject navigation, float left, float top, float right, float bottom)
		{
			var area = Child<AreaWaypoint>(navigation, "area");
			(area.topLeft = Child<Transform>(area.gameObject, "tl")).position = new Vector3(left, top);
			(area.bottomRight = Child<Transform>(area.gameObject, "br")).position = new Vector3(right, bottom);
			return area;
		}

		/// <summary>
		/// The same line is added to both areas' link lists, so a path can cross it in either
		/// direction.
		/// </summary>
		private static void Link(AreaWaypoint a, AreaWaypoint b, Vector3 start, Vector3 end)
		{
			var line = Child<LinkLine>(a.gameObject, "link");
			(line.startPoint = Child<Transform>(line.gameObject, "start")).position = start;
			(line.endPoint = Child<Transform>(line.gameObject, "end")).position = end;
			a.links.Add(new AreaWaypoint.AreaLink { area = b, line = line });
			b.links.Add(new AreaWaypoint.AreaLink { area = a, line = line });
		}

		[Fact]
		public void TheWalkGoesThroughTheAreasLinkToAReachableWorkingPlace()
		{
			ActionController lift = null;
			Roof(() =>
			{
				var navigation = new GameObject("navigation");
				var left = Area(navigation, 0f, 100f, 100f, 0f);
				var right = Area(navigation, 100f, 100f, 200f, 0f);
				// The two areas meet at x = 100. The link is the short vertical line from (100,
				// 40) to (100, 60) on that border.
				Link(left, right, new Vector3(100f, 40f), new Vector3(100f, 60f));
				_character.gameObject.AddComponent<AreaWaypointController>().navigation = navigation;
				_character.transform.position = new Vector3(50f, 50f);
				// The nearest working place, (50, 150), lies outside every area; the other one is reached.
				lift = Target<ActionController>("lift", new Vector3(50f, 170f), Sell, ToolTypes.Basket, ActionControllerTypes.Sell);
				// Working places are offsets from the lift at (50, 170). (0, −20) gives (50, 150)
				// and (100, −110) gives (150, 60), and (150, 60) lies inside the right area.
				lift.workingPlaces = new Vector3[] { new Vector3(0f, -20f), new Vector3(100f, -110f) };
			});
			// AddTasks is called on the lift directly, with no click, and the walk is read from
			// the character's move tasks.
			lift.AddTasks();

			var path = _character.moveToTasks.ConvertAll(t => t.target);
			Assert.Equal(2, path.Count);
			// The path first reaches the link at (100, 55), on the shared border between y 40 and
			// 60, and then the working place (150, 60).
			Assert.Equal(new Vector2(100f, 55f), (Vector2)path[0]);
			Assert.Equal(new Vector2(150f, 60f), (Vector2)path[1]);
		}

		#endregion

		#region Tools

		[Fact]
		public void TakingAToolPutsItIntoItsHandAtTheAnimationEvent()
		{
			Basket basket = null;
			Roof(() => basket = Tool<Basket>(new GameObject("toolbox"), Sell));
			// A duration of 5 on the take action means the hand is still empty after 30 frames.
			// The tool only reaches the hand when OnTakeTool is sent to the character's model.
			basket.inboxState.GetComponent<ConditionState>().availableAction.duration = 5f;
			basket.transform.position = new Vector3(100f, 50f);
			basket.actionController.AddTasks();
			Frames(30);
			Assert.Null(PlayerService.instance.playerHands[1]);
			_model.SendMessage("OnTakeTool");
			// After the event the basket is in the second hand, parented to the switcher's basket
			// parent, and the player can use its Sell action.
			Assert.Same(basket, PlayerService.instance.playerHands[1]);
			Assert.Same(_switcher.basketParent, basket.parentHand);
			Assert.Contains(PlayerService.instance.availableActions, a => a.actionType == Sell && (a as ToolAction).tool == basket);
		}

		[Fact]
		public void ClickingTheBoxPutsTheToolBackToItsSlot()
		{
			Basket basket = null;
			GameObject box = null;
			Roof(() =>
			{
				box = new GameObject("toolbox");
				box.AddComponent<MouseDispatcher>();
				box.AddComponent<BoxActionController>().workingPlaces = new Vector3[0];
				basket = Tool<Basket>(box);
				// Speed 1000 lets the tool's return to its box finish within the 30 frames the
				// test waits.
				basket.gameObject.AddComponent<Movable>().speed = 1000f;
				// The box stays at the origin, so the local position (10, 5) is also the world
				// position checked after the tool is put back.
				basket.transform.localPosition = new Vector3(10f, 5f);
			});
			Take(basket);
			Frames(30);
			// While the tool is held it is a child of the character. Clicking the box should put
			// it back under the box at its old slot.
			Assert.Same(_character.transform, basket.transform.parent);
			UICamera.Deliver(box, "OnClick");
			Frames(30);
			Assert.Null(PlayerService.instance.playerHands[1]);
			Assert.True(basket.inboxState.isActive);
			Assert.Same(box.transform, basket.transform.parent);
			Assert.Equal(new Vector2(10f, 5f), (Vector2)basket.transform.position);
		}

		[Fact]
		public void ShowMeOnAPlantingTaskPointsAtTheSeedBagAWhileThenWithTheSeedInHandAtAFreePot()
		{
			// The arrow prefab is registered before the roof is built, so the tutorial renderer
			// can create arrows from it.
			Host.CreatePrefab("tutorial.arrow.down.prefab", p => p.AddComponent<TutorialArrow>());
			Seed seed = null;
			Roof(() =>
			{
				Add<TutorialQuestRenderer>("tutorial").arrowSettings = new TutorialArrowSettings();
				seed = Tool<Seed>(new GameObject("toolbox"), UseTool);
				seed.product = FruitTypes.Tomato;
				_pot = PotObject(Vector3.zero);
				// The seed and the pot each get a TutorialController whose parent is the object
				// itself and whose list of tutorial types starts empty.
				foreach (GameObject go in new[] { seed.gameObject, _pot.gameObject })
				{
					var tc = go.AddComponent<TutorialController>();
					tc.parentObject = go;
					tc.tutorialTypes = new List<TutorialTypes>();
				}
			});
			var plant = QuestsTests.Data(QuestTypes.Action);
			// The quest asks for UseTool with a seed, which is the planting action the show-me tap
			// has to point at.
			plant.action = new AvailableAction(UseTool, ToolTypes.Seed, ToolTypes.None);
			var task = QuestsTests.Filled<PanelQuestTask>(new GameObject("task"));
			task.gameObject.AddComponent<MouseDispatcher>();
			task.Init(new ActionQuest(0, plant, QuestCustomerTypes.Base), 0);

			UICamera.Click(task.gameObject);
			// With no seed in hand the first tap points at the seed bag. After 10 frames that
			// arrow is no longer shown.
			Assert.True(seed.sharedData.tutorialController.isArrowVisible);
			Frames(10);
			Assert.False(seed.sharedData.tutorialController.isArrowShown);
			// Once the seed is held, the same tap points at the pot instead.
			Take(seed);
			UICamera.Click(task.gameObject);
			Assert.True(_pot.sharedData.tutorialController.isArrowVisible);
		}

		#endregion

		#region Plants

		/// <summary>
		/// The default tomato runs through four stages: Grow, then NeedWater, GatherFruit and Weed.
		/// The watering test expects 40 frames to carry a planted tomato from Grow into NeedWater.
		/// </summary>
		private static readonly PlantStateDescriptor[] _tomato = { Stage(PlantStateTypes.Grow, 1f), Stage(PlantStateTypes.NeedWater), Stage(PlantStateTypes.GatherFruit, -1f, 3), Stage(PlantStateTypes.Weed) };

		/// <summary>
		/// Set by Planted and by the tests that build a pot themselves; PlantInPot and PlantStage
		/// read it.
		/// </summary>
		private PotActionController _pot;

		/// <summary>A pot with a tomato planted by the seed in the player's hand, the way a tap on the pot does it.</summary>
		private Seed Planted(params Action<GameObject>[] more)
		{
			return Planted(_tomato, more);
		}

		/// <summary>
		/// The order matters here. The prefab is registered before the roof exists, each extra
		/// setup receives the toolbox so its tools share the seed's box, and the seed is taken
		/// before the pot is worked, which plants it.
		/// </summary>
		private Seed Planted(PlantStateDescriptor[] stages, params Action<GameObject>[] more)
		{
			Seed seed = null;
			PlantPrefab("plant.tomato", stages);
			Roof(() =>
			{
				var box = new GameObject("toolbox");
				seed = Tool<Seed>(box, UseTool);
				seed.product = FruitTypes.Tomato;
				seed.plantPrefabName = "plant.tomato";
				_pot = PotObject(new Vector3(-150f, 80f));
				foreach (Action<GameObject> m in more) m(box);
			});
			Take(seed);
			Work(_pot);
			return seed;
		}

		/// <summary>
		/// The plant is looked up among the pot's children on each read, so it is null before
		/// planting.
		/// </summary>
		private Plant PlantInPot { get { return _pot.GetComponentInChildren<Plant>(); } }

		private PlantStateTypes PlantStage { get { return PlantInPot.model.stateManager.currentState.stateDescriptor.stateType; } }

		[Fact]
		public void PlantingASeedGrowsTheSeedsPlantInThePot()
		{
			var seed = Planted();
			// Planting uses seed from the bag, so the test expects 2 left afterwards. The plant's
			// controller becomes the pot's child controller and the pot switches to its used
			// state.
			Assert.Equal(2, seed.filled);
			var plant = PlantInPot;
			Assert.NotNull(plant);
			Assert.Same(_pot.childActionController, plant.actionController);
			Assert.True(_pot.potUsedState.isActive);
			Assert.Equal(PlantStateTypes.Grow, PlantStage);
		}

		[Fact]
		public void APlantGrowsThroughItsTimedStagesAndShowsTheNeededTool()
		{
			Planted();
			var plant = PlantInPot;
			// The status icon stays hidden while the plant grows. After 40 frames the plant is at
			// stage index 1 and the icon shows frame 1.
			Assert.False(plant.spriteStatusIcon.renderer.enabled);
			Frames(40);

			Assert.Equal(1, plant.model.stateManager.currentStateIndex);
			Assert.True(plant.spriteStatusIcon.renderer.enabled);
			Assert.Equal(1, plant.spriteStatusIcon.spriteId);
		}

		[Fact]
		public void WateringAThirstyPlantSpendsWaterAndMovesItOn()
		{
			Can can = null;
			// The can starts with 2 units. One watering leaves 1, and the thirsty plant moves on
			// to GatherFruit.
			Planted(box => { can = Tool<Can>(box, UseTool); can.canFilled = 2; });
			var triggers = Listen(GameEventCategories.Trigger);
			// The Drying trigger is expected when the plant leaves its 1-second Grow stage and
			// starts needing water.
			Frames(40);
			Assert.Contains(triggers, e => e.gameEventType == GameEventTypes.Drying);
			Take(can);
			Work(_pot);

			Assert.Equal(1, can.filled);
			Assert.Equal(PlantStateTypes.GatherFruit, PlantStage);
		}

		[Fact]
		public void RefillingTheCanAtThePumpFillsItUp()
		{
			Can can = null;
			ActionController pump = null;
			Roof(() =>
			{
				can = Tool<Can>(new GameObject("toolbox"), ReloadTool);
				// A can holding 1 comes back from the pump with 3 and raises FullCan.
				can.canFilled = 1;
				pump = Target<ActionController>("pump", new Vector3(0f, 100f), ReloadTool, ToolTypes.Can, ActionControllerTypes.Base);
			});
			var triggers = Listen(GameEventCategories.Trigger);
			Take(can);
			Work(pump);

			Assert.Equal(3, can.filled);
			Assert.Contains(triggers, e => e.gameEventType == GameEventTypes.FullCan);
		}

		[Fact]
		public void GatheringFillsTheBasketOneFruitAPassAndMovesThePlantOn()
		{
			Basket basket = null;
			// Growth here lasts only 0.2 seconds, so the 10 frames after taking the basket ripen
			// the plant before it is worked.
			Planted(new[] { Stage(PlantStateTypes.Grow, 0.2f), Stage(PlantStateTypes.GatherFruit, -1f, 3), Stage(PlantStateTypes.Weed) },
				box => basket = Tool<Basket>(box, GatherFruit));
			var events = Listen(GameEventCategories.Action);
			// Plant-category events go into the same list as Action events, so the counts below
			// cover both categories.
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Plant] += events.Add;
			Take(basket);
			Frames(10);
			Work(_pot);
			Frames(2);
			// A single Work gathers all three fruits. Each fruit raises one Action event and one
			// RepinFruitReady event, and the plant then moves to Weed.
			Assert.Equal(3, basket.filled);
			Assert.Equal(FruitTypes.Tomato, basket.gatheredProducts[0].fruitComponents[0].componentType);
			Assert.Equal(3, events.FindAll(e => e.gameEventType == GameEventTypes.Action && e.action.actionType == GatherFruit && e.components[0].componentType == FruitTypes.Tomato).Count);
			Assert.Equal(3, events.FindAll(e => e.gameEventType == GameEventTypes.RepinFruitReady && e.action.actionType == GatherFruit).Count);
			Assert.Equal(PlantStateTypes.Weed, PlantStage);
		}

		[Fact]
		public void ABasketHoldingAnotherFruitIsRefusedAtARipePlant()
		{
			Basket basket = null;
			Planted(new[] { Stage(PlantStateTypes.GatherFruit, -1f, 3) }, box => basket = Tool<Basket>(box, GatherFruit));
			var triggers = Listen(GameEventCategories.Trigger);
			// The carrot is added before the basket is taken. The tomato plant refuses it: the
			// basket keeps 1, BasketNotAllowedProduct is raised and the plant stays ripe.
			basket.AddProduct(FruitTypes.Carrot, 1);
			Take(basket);
			Work(_pot);

			Assert.Equal(1, basket.filled);
			Assert.Contains(triggers, e => e.gameEventType == GameEventTypes.BasketNotAllowedProduct);
			Assert.Equal(PlantStateTypes.GatherFruit, PlantStage);
		}

		/// <summary>A box whose flow TaskWorking.Init switches by StateTypes index; that index takes the action.</summary>
		private static ActionController IndexedBox(string name, int index, ActionTypes action, ToolTypes tool)
		{
			var go = new GameObject(name);
			go.transform.position = new Vector3(120f, -60f);
			var controller = go.AddComponent<ActionController>();
			controller.workingPlaces = new Vector3[0];
			// The flow has index + 1 slots. Slots 1 to index − 1 are empty placeholders, and slots
			// 0 and index both take the action, with the last slot looping back to the first. For
			// example, index 3 gives [action, none, none, action].
			var flow = new AbstractState[index + 1];
			for (int i = 0; i < index; i++)
			{
				flow[i] = Condition<ConditionState>(go, None, ToolTypes.None, null);
			}
			flow[0] = Condition<ConditionState>(go, action, tool, controller);
			flow[index] = Condition<ConditionState>(go, action, tool, controller);
			flow[index].nextState = flow[0];
			controller.stateManager = Flow(go, flow);
			return controller;
		}

		[Fact]
		public void SoilSpeedsThePlantUpAndTheBagIsRefilledAtItsBox()
		{
			Soil soil = null;
			ActionController soilBox = null;
			// The plant first needs soil and then grows for 30 seconds, long enough to stay in
			// Grow during the test.
			Planted(new[] { Stage(PlantStateTypes.NeedSoil), Stage(PlantStateTypes.Grow, 30f) }, box =>
			{
				soil = Tool<Soil>(box, UseTool, ReloadSoil);
				soil.soilType = FruitFamilyTypes.Vegetable;
				soil.soilFilled = 2;
				// The soil bag's time scale of 3 is handed to the plant's data model when the soil
				// is used.
				soil.timeScale = 3f;
				soilBox = IndexedBox("soil.box", (int)StateTypes.ReloadSoil, ReloadSoil, ToolTypes.Soil);
			});
			Take(soil);
			Work(_pot);
			// The bag goes from 2 to 1 at the pot, and back up to 3 at its box, which is found by
			// the ReloadSoil index.
			Assert.Equal(1, soil.filled);
			Assert.Equal(3f, _pot.childActionController.GetComponent<PlantDataModel>().timeScale);
			Work(soilBox);
			Assert.Equal(3, soil.filled);
		}

		[Fact]
		public void TheHoeWeedsIntoTheHaulmBasketWhichIsEmptiedAtItsBox()
		{
			HaulmBasket hoe = null;
			ActionController haulmBox = null;
			// The plant starts weedy. Hoeing moves it to a 30-second Grow stage and puts one unit
			// of haulm into the hoe's basket.
			Planted(new[] { Stage(PlantStateTypes.Weed), Stage(PlantStateTypes.Grow, 30f) }, box =>
			{
				hoe = Tool<HaulmBasket>(box, UseTool, DropHaulm);
				haulmBox = IndexedBox("haulm.box", (int)StateTypes.Haluming, DropHaulm, ToolTypes.Hoe);
			});
			var triggers = Listen(GameEventCategories.Trigger);
			Take(hoe);
			Work(_pot);
			Frames(2);
			Assert.Equal(1, hoe.filled);
			Assert.Equal(PlantStateTypes.Grow, PlantStage);
			// Dropping the haulm at the box found by the Haluming index empties the basket and
			// raises FullHaulmBox.
			Work(haulmBox);
			Assert.Equal(0, hoe.filled);
			Assert.Contains(triggers, e => e.gameEventType == GameEventTypes.FullHaulmBox);
		}

		[Fact]
		public void TappingAPlantWithTheWrongToolShowsTheToolItNeeds()
		{
			Basket basket = null;
			Planted(new[] { Stage(PlantStateTypes.NeedWater) }, box => basket = Tool<Basket>(box, GatherFruit));
			Take(basket);
			Frames(2);
			// The tap with a basket at a thirsty plant does no work. Instead, the character's tips
			// show the "NeedCan" icon and the basket stays empty.
			UICamera.Click(_pot.gameObject);
			Frames(30);
			var tips = _character.GetComponentInChildren<PlayerTips>();
			Assert.True(tips.isShown);
			Assert.Equal("NeedCan", tips.spriteIcon.spriteName);
			Assert.Equal(0, basket.filled);
		}

		/// <summary>
		/// Returns null when no dialog exists, which is how the test sees that the dialog was not
		/// shown.
		/// </summary>
		private static DeletePlantDialog Dialog { get { return (DeletePlantDialog)Object.FindObjectOfType(typeof(DeletePlantDialog)); } }

		[Fact]
		public void TheDeletePlantDialogRemembersADontAskAnswerForThatFruit()
		{
			Roof(() => _pot = PotObject(Vector3.zero));
			Host.CreatePrefab("gui.dialog.delete.plant.prefab", go => go.AddComponent<DeletePlantDialog>().cbDontAsk = Child<UICheckbox>(go, "dont.ask"));
			var plant = PlantController(new GameObject("plant").AddComponent<Plant>());
			plant._plant.fruit = FruitTypes.Tomato;
			// The static flag is set explicitly, because static values persist between tests that
			// run in the same process.
			PlantActionController.lastShowDeletePlantDialog = true;
			PlantActionController.ShowDeletePlantDialog(plant);
			var dialog = Dialog;
			// Checking "don't ask" and confirming makes the answer stick for tomatoes. The next
			// tomato request shows no dialog, while a carrot still does.
			dialog.cbDontAsk.isChecked = true;
			dialog.SendMessage("OnDontAskChanged", dialog.gameObject);
			dialog.SendMessage("OnOk", dialog.gameObject);
			Frames(1);
			Assert.True(PlantActionController.lastDeletePlant);
			PlantActionController.ShowDeletePlantDialog(plant);
			Assert.Null(Dialog);
			plant._plant.fruit = FruitTypes.Carrot;
			PlantActionController.ShowDeletePlantDialog(plant);
			Assert.NotNull(Dialog);
		}

		#endregion

		#region Objects on the roof

		[Fact]
		public void ClickingASelectableSelectsItAloneAndShowsItsButtons()
		{
			var items = new Selectable[2];
			Roof(() =>
			{
				for (int i = 0; i < 2; i++)
				{
					var go = new GameObject("decor." + i);
					items[i] = go.AddComponent<Selectable>();
					items[i].mouseDispatcher = go.AddComponent<MouseDispatcher>();
					items[i].guiButtons = Child<Transform>(go, "buttons").gameObject;
				}
			});
			// Selection is exclusive: clicking the second item deselects the first and hides its
			// buttons.
			UICamera.Click(items[0].gameObject);
			Frames(1);
			Assert.True(items[0].IsSelected && items[0].guiButtons.activeSelf);
			UICamera.Click(items[1].gameObject);
			Frames(1);
			Assert.False(items[0].IsSelected || items[0].guiButtons.activeSelf);
			Assert.True(items[1].IsSelected && items[1].guiButtons.activeSelf);
		}

		[Fact]
		public void ClickingADestroyableObjectPlaysItsDestroyClipAndRemovesIt()
		{
			GameObject crate = null;
			Animation clips = null;
			Roof(() =>
			{
				crate = new GameObject("crate");
				crate.AddComponent<DestroyableByClick>();
				var animation = Child<UnityAnimationController>(crate, "model");
				animation.targetObject = animation.gameObject;
				clips = animation.gameObject.AddComponent<Animation>();
				// The destroy clip is added under the name "destroy", which is the clip the
				// crate's animation controller is expected to play.
				clips.AddClip(new AnimationClip { length = 1f }, "destroy");
			});
			crate.SendMessage("OnMouseUpAsButton");
			Assert.True(clips["destroy"].enabled);
			Frames(1);
			// Unity's overloaded == reports a destroyed object as null, so this checks that the
			// crate was removed one frame after the click.
			Assert.True(crate == null);
		}

		[Fact]
		public void PlacedObjectsTakeTheCellUnderThemAndMoveBetweenCells()
		{
			GFieldController grid = null;
			GFieldItem item = null;
			Roof(() =>
			{
				var go = new GameObject("grid");
				go.AddComponent<RawGFieldController>();
				var field = go.AddComponent<GField>();
				field.pixelsWidth = 200; field.pixelsHeight = 100; field.columns = 10; field.rows = 2;
				// The field is 200 × 100 and centred at (100, 50), so its lower-left corner is the
				// origin.
				field.center = new Vector3(100f, 50f);
				grid = go.AddComponent<GFieldController>();
				item = new GameObject("pot").AddComponent<GFieldItem>();
				item._itemType = RawGField.GameCellType.Pot;
				item._allowedOverlapped = new List<RawGField.GameCellType> { RawGField.GameCellType.Roof };
				item._disallowedOverlapped = new List<RawGField.GameCellType>();
				item.transform.position = new Vector3(55f, 65f);
			});
			var cells = grid.gField.rawGFieldController.rawGField;
			// Cells are 20 wide and 50 high: (55, 65) is in row 1, column 2, whose corner is (40, 50).
			Assert.Equal(new Vector2(40f, 50f), (Vector2)item.transform.position);
			Assert.Equal(RawGField.GameCellType.Pot, cells[1, 2]);
			Assert.Same(item, cells[1, 2, true].gFieldItem);
			var from = item.transform.position;
			// The new position (130, 20) falls in column 6 (130 / 20) and row 0 (20 / 50). The
			// item snaps to that cell's corner at (120, 0), and the old cell goes back to Roof.
			item.transform.position = new Vector3(130f, 20f);
			Assert.True(grid.MoveItem(from, item.transform.position, item));
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 2]);
			Assert.Same(item, cells[0, 6, true].gFieldItem);
			Assert.Equal(new Vector2(120f, 0f), (Vector2)item.transform.position);
		}

		private static ElementDescriptor Element(FruitTypes food, int needed, int maxByTime)
		{
			// GetUninitializedObject creates the descriptor without running any constructor. Every
			// field except the three set here keeps its default value.
			var element = (ElementDescriptor)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ElementDescriptor));
			element.foodType = food; element.neededNumber = needed; element.maxByTime = maxByTime;
			return element;
		}

		[Fact]
		public void AFlowWaitsItsTimeThenAChainOfFoodsFedFromTheBasketMovesItOn()
		{
			ActionController pen = null;
			ChainState chain = null;
			ConditionState fed = null;
			Roof(() =>
			{
				_basket = Tool<Basket>(new GameObject("toolbox"), PutFruit);
				var go = new GameObject("pen");
				go.transform.position = new Vector3(0f, -100f);
				pen = go.AddComponent<ActionController>();
				pen.workingPlaces = new Vector3[0];
				var wait = Child<TimeState>(go, "wait");
				wait.gameEvents = new GameEvent[0];
				chain = Condition<ChainState>(go, PutFruit, ToolTypes.Basket, pen);
				// The sequence needs 2 carrots and then 1 tomato, and the basket holds exactly
				// those three fruits.
				chain.chains = new[] { new ChainDescriptor { chainType = ChainType.Sequence, chainElements = new[] { Element(FruitTypes.Carrot, 2, 2), Element(FruitTypes.Tomato, 1, 3) } } };
				fed = Condition<ConditionState>(go, None, ToolTypes.None, null);
				wait.nextState = chain;
				chain.nextState = fed;
				pen.stateManager = Flow(go, wait, chain, fed);
			});
			_basket.AddProduct(FruitTypes.Carrot, 2);
			_basket.AddProduct(FruitTypes.Tomato, 1);
			Take(_basket);
			// The wait state runs first. The test expects the flow to be in the chain state after
			// 40 frames, before any fruit is given.
			Frames(40);
			Assert.Same(chain, pen.stateManager.currentState);
			Work(pen);

			// One Work feeds the whole sequence from the basket, which leaves it empty and moves
			// the pen on to the fed state.
			Assert.Same(fed, pen.stateManager.currentState);
			Assert.Equal(0, _basket.filled);
		}

		[Fact]
		public void AGroupOfStatesAllToFinishIgnoresAStateSwitchedOff()
		{
			var group = State<ComposeState>(new GameObject("pen"), "fed");
			group.composeType = ComposeType.Conjunction;
			var eaten = State<AbstractState>(group.gameObject, "eaten");
			var drunk = State<AbstractState>(group.gameObject, "drunk");
			Frames(1);
			// Turning drunk off happens after one frame and before the group is activated. With
			// drunk off, finishing eaten alone completes the conjunction.
			drunk.turnedOn = false;
			group.Activate();
			eaten.ForceComplete();
			Assert.True(group.done);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AGroupFinishedByItsTimeCountsOnceInTheGroupAboveItWhateverActionsFollow(bool parallel)
		{
			var day = State<ComposeState>(new GameObject("pen"), "day");
			day.composeType = ComposeType.Conjunction;
			var fed = parallel ? State<ParallelState>(day.gameObject, "fed") : State<ComposeState>(day.gameObject, "fed");
			// The inner group finishes on its own once the 0.1-second eating state runs out, which
			// happens within the 10 frames waited.
			State<TimeState>(fed.gameObject, "eating").durationTime = 0.1f;
			var watered = Condition<ConditionState>(day.gameObject, UseTool, ToolTypes.Can, null, 3);
			Frames(1);
			day.Activate();
			Frames(10);
			Assert.True(fed.done);
			// The watering condition needs three applications. The day must not finish after two
			// even though fed is already done, which shows that fed's completion is counted once
			// and not again per action.
			day.ApplyAction(watered.availableAction, null);
			day.ApplyAction(watered.availableAction, null);
			Assert.False(day.done);
			day.ApplyAction(watered.availableAction, null);
			Assert.True(day.done);
		}

		[Fact]
		public void ASubsequenceWhoseFlowFinishedCountsOnceInTheGroupAboveItWhateverActionsFollow()
		{
			ComposeState day = null;
			SubsequenceState visit = null;
			ConditionState watered = null, fed = null;
			Roof(() =>
			{
				day = State<ComposeState>(new GameObject("pen"), "day");
				day.composeType = ComposeType.Conjunction;
				visit = State<SubsequenceState>(day.gameObject, "visit");
				watered = Condition<ConditionState>(day.gameObject, UseTool, ToolTypes.Can, null, 3);
				var coop = new GameObject("coop");
				var hens = coop.AddComponent<ActionController>();
				hens.workingPlaces = new Vector3[0];
				fed = Condition<ConditionState>(coop, PutFruit, ToolTypes.Basket, null);
				hens.stateManager = Flow(coop, fed);
				// The proxy shares the hens' state manager, so feeding through the day group
				// advances the coop's own flow and finishes the visit.
				visit.proxyActionController = Child<ProxyActionController>(coop, "proxy");
				visit.proxyActionController.workingPlaces = new Vector3[0];
				visit.proxyActionController.baseActionController = hens;
				visit.proxyActionController.stateManager = hens.stateManager;
			});
			day.Activate();
			day.ApplyAction(fed.availableAction, null);
			Assert.True(visit.done);
			// As with the timed group, the day still needs all three waterings after the visit is
			// done.
			day.ApplyAction(watered.availableAction, null);
			day.ApplyAction(watered.availableAction, null);
			Assert.False(day.done);
			day.ApplyAction(watered.availableAction, null);
			Assert.True(day.done);
		}

		[Fact]
		public void AChainOfFoodsComesBackFromTheSavedScene()
		{
			// The descriptor carries progress values (completed index 0, counter 1) that must
			// survive the round trip.
			var chain = new ChainDescriptor { chainType = ChainType.Tuple, chainElements = new[] { Element(FruitTypes.Carrot, 2, 2) }, completedIndex = 0, completedCounter = 1 };
			ChainDescriptor loaded;
			using (var file = new System.IO.MemoryStream())
			{
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, chain);
				// The stream is rewound before reading, or Deserialize would start at the end of
				// the written data.
				file.Position = 0;
				loaded = (ChainDescriptor)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(file);
			}
			Assert.Equal(ChainType.Tuple, loaded.chainType);
			Assert.Single(loaded.chainElements);
			Assert.Equal(0, loaded.completedIndex);
			Assert.Equal(1, loaded.completedCounter);
		}

		#endregion

		#region Selling and lift

		/// <summary>
		/// Set by BuyLiftRoof and read by the lift tests.
		/// </summary>
		private BuyLift _buyLift;

		/// <summary>A buy lift of three tomatoes offering both buying and gathering, and an empty basket in the hand.</summary>
		private void BuyLiftRoof()
		{
			Roof(() =>
			{
				_basket = Tool<Basket>(new GameObject("toolbox"), Buy, GatherFruit);
				var lift = Target<ActionController>("lift.buy", new Vector3(0f, 150f), Buy, ToolTypes.Basket, ActionControllerTypes.Base);
				var offers = Child<ComposeState>(lift.gameObject, "offers");
				offers.gameEvents = new GameEvent[0];
				Condition<ConditionState>(offers.gameObject, Buy, ToolTypes.Basket, lift, 1000);
				Condition<ConditionState>(offers.gameObject, GatherFruit, ToolTypes.Basket, lift, 1000);
				// The flow is replaced by the single offers state, so both Buy and GatherFruit are
				// open on the lift at once.
				lift.stateManager.stateFlow = new AbstractState[] { offers };
				_buyLift = lift.gameObject.AddComponent<BuyLift>();
				_buyLift.type = FruitTypes.Tomato;
				// The lift starts full with 4 tomatoes.
				_buyLift.capacity = _buyLift.filled = 4;
				(_buyLift.stateUsed = Child<TimeState>(lift.gameObject, "used")).gameEvents = new GameEvent[0];
				_buyLift.sellLiftAnimationController = Child<SellLiftAnimationController>(lift.gameObject, "animation");
				_buyLift.price = Child<UILabel>(lift.gameObject, "price");
			});
			Take(_basket);
		}

		/// <summary>
		/// Returns null when the basket offers no action of that type.
		/// </summary>
		private AbstractAction PlayerAction(ActionTypes type)
		{
			return PlayerService.instance.availableActions.Find(a => a.actionType == type && (a as ToolAction).tool == _basket);
		}

		[Fact]
		public void BuyingALiftLoadFillsTheBasketAndTheLiftComesBackFull()
		{
			BuyLiftRoof();
			var produced = Listen(GameEventCategories.Produce);
			// The price label reads "10". Buying moves 3 tomatoes into the basket, leaves 1 on the
			// lift and takes money from 100 down to 90.
			Assert.Equal("10", _buyLift.price.text);
			Work(_buyLift.GetComponent<ActionController>());

			Assert.Equal(3, _basket.filled);
			Assert.Equal(1, _buyLift.filled);
			Assert.Equal(90f, Money);
			// Both return-animation messages are sent. After them the lift is back at 4, with one
			// ProduceProduct event counting 4.
			_buyLift.sellLiftAnimationController.SendMessage("OnHalfReturnAnimation");
			_buyLift.sellLiftAnimationController.SendMessage("OnReturnAnimation");
			Assert.Equal(4, _buyLift.filled);
			Assert.Equal(4, produced.Single(e => e.gameEventType == GameEventTypes.ProduceProduct).count);
		}

		[Fact]
		public void ALiftLoadThatIsNoLongerAffordableIsNotBought()
		{
			BuyLiftRoof();
			var events = Listen(GameEventCategories.Action);
			// With 5 money, less than the 10 price, Apply fails. Money and basket stay unchanged,
			// and exactly one unsuccessful Action event is raised.
			Progress.money = 5f;
			Assert.False(PlayerAction(Buy).Apply(_buyLift.GetComponent<ActionController>()));

			Assert.Equal(0, _basket.filled);
			Assert.Equal(5f, Money);
			Assert.Equal(GameEventThrow.ApplyActionUnsuccessful, events.Single().gameEventThrow);
		}

		[Fact]
		public void GatheringFromTheLiftTakesItsFruitUnitByUnit()
		{
			BuyLiftRoof();
			var events = Listen(GameEventCategories.Action);
			// With 2 on the lift, gathering moves both into the basket one unit at a time, raising
			// one tomato Action event per unit.
			_buyLift.filled = 2;
			Assert.True(PlayerAction(GatherFruit).Apply(_buyLift.GetComponent<ActionController>()));

			Assert.Equal(2, _basket.filled);
			Assert.Equal(0, _buyLift.filled);
			Assert.Equal(2, events.Count(e => e.components[0].componentType == FruitTypes.Tomato));
		}

		[Fact]
		public void AQuestLiftUnlocksWhenItsConditionEndsAndRelaysItsAnimation()
		{
			LiftDataModel model = null;
			ConditionState condition = null;
			Roof(() =>
			{
				var lift = new GameObject("lift.quest");
				lift.AddComponent<SharedData>().lot = new Lot();
				model = lift.AddComponent<LiftDataModel>();
				lift.AddComponent<TipsController>();
				model.liftAnimationController = Child<LiftAnimationController>(lift, "animation");
				condition = Condition<ConditionState>(lift, None, ToolTypes.None, null);
				condition.gameEvents = new GameEvent[0];
			});
			var changes = new List<bool>();
			model.onLockChanged += (m, o, n) => changes.Add(n);
			var relayed = new List<GameObject>();
			model.liftAnimationController.onMiddleAnimation += relayed.Add;
			// Activating the condition locks the lift. The unlock only shows after completion,
			// deactivation and the middle animation message.
			condition.Activate();
			Assert.True(model.locked);
			condition.Complete();
			condition.Deactivate(false);
			model.liftAnimationController.SendMessage("OnMiddleAnimation");
			Assert.False(model.locked);
			// onLockChanged fires once, with false. The middle-animation event is relayed with the
			// animation controller's own object.
			Assert.Equal(new[] { false }, changes);
			Assert.Same(model.liftAnimationController.gameObject, relayed.Single());
		}
		#endregion

		#region Animal stock

		[Fact]
		public void ARabbitReadyToSellIsOfferedUntilTheStockStartsAgain()
		{
			AnimalStock stock = null;
			Roof(() =>
			{
				var go = new GameObject("rabbits");
				var controller = go.AddComponent<ActionController>();
				controller.workingPlaces = new Vector3[0];
				var start = Condition<ConditionState>(go, None, ToolTypes.None, null);
				var ready = Condition<ConditionState>(go, Sell, ToolTypes.Any, controller);
				stock = go.AddComponent<AnimalStock>();
				stock.start = start;
				stock.readyToSellRabbit = ready;
				stock.actionController = controller;
				stock.controlledStates = new AbstractState[] { start, ready };
			});
			// Activating the ready state offers rabbit selling and registers the stock's
			// controller with the player service. Activating start withdraws both.
			stock.readyToSellRabbit.Activate();
			Assert.True(PlayerService.instance.canSellRabbit);
			Assert.Contains(stock.actionController, PlayerService.instance.animalStocks);
			stock.start.Activate();
			Assert.False(PlayerService.instance.canSellRabbit);
			Assert.Empty(PlayerService.instance.animalStocks);
		}

		[Fact]
		public void AnAnimalStockCountsProductsOnlyWhileItsStateRuns()
		{
			AnimalStockState state = null;
			StateManager flow = null;
			var feed = new AvailableAction(PutFruit, ToolTypes.Basket, ToolTypes.None);
			Roof(() =>
			{
				var go = new GameObject("stock");
				state = Condition<AnimalStockState>(go, PutFruit, ToolTypes.Basket, null);
				state.countOfProductsToCondition = 3;
				var before = Condition<ConditionState>(go, None, ToolTypes.None, null);
				before.nextState = state;
				flow = Flow(go, before, state);
				flow.Activate();
			});
			// The stock state refuses food while its flow has not reached it.
			Assert.False(state.ApplyAction(feed, new object[] { 2 }));
			flow.ChangeState();
			// After ChangeState the flow accepts 2 of the 3 products needed, and the state is not
			// done yet.
			Assert.True(flow.ApplyAction(feed, new object[] { 2 }));
			Assert.False(state.isDone);
			// While paused, the state refuses the last product. After Resume the same product is
			// counted: 2 + 1 = 3 finishes the state.
			state.Pause();
			Assert.False(state.ApplyAction(feed, new object[] { 1 }));
			state.Resume();
			Assert.True(state.ApplyAction(feed, new object[] { 1 }));
			Assert.True(state.isDone);
		}

		[Fact]
		public void AnEmptiedStockHidesAndShowsAgainWhenAnimalsComeBack()
		{
			AnimalStockManager manager = null;
			GameObject animals = null;
			Roof(() =>
			{
				manager = new GameObject("stock").AddComponent<AnimalStockManager>();
				// The animals object is hidden one frame after the roof is built.
				manager.maxCapacity = 2;
				animals = new GameObject("animals");
				animals.AddComponent<AnimalStockController>().animalStockManager = manager;
			});
			Frames(1);
			Assert.False(animals.activeSelf);
			// decAnimalCount raises the count and incAnimalCount lowers it (AnimalStockManager).
			manager.decAnimalCount();
			// Three raises of the count show the animals after a frame. Three lowerings bring the
			// count back and hide them again.
			manager.decAnimalCount();
			manager.decAnimalCount();
			Frames(1);
			Assert.True(animals.activeSelf);
			manager.incAnimalCount();
			manager.incAnimalCount();
			manager.incAnimalCount();
			Frames(1);
			Assert.False(animals.activeSelf);
			// One more raise shows the animals at once, with no frame advanced in between.
			manager.decAnimalCount();
			Assert.True(animals.activeSelf);
		}

		#endregion
	}
}
