/*
 * Builds a roof level for tests out of real components. Roof resets the game and player services,
 * registers two GUI prefabs and then loads a scene whose action creates the camera, the managers,
 * the GUI and the player character, with the test's own build running last. Condition, Flow,
 * Target, Pot, Sprite and Stage assemble states, state flows and objects the way the roof's
 * prefabs hold them. Work queues a target's tasks and runs frames until the character's queue is
 * empty. Dispose asserts that no exception was logged.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;
using Xunit;
using static Service.ActionTypes;

namespace Game.Tests
{
	/// <summary>
	/// Base of the tests on a roof: the level scene's managers and the character with their real components,
	/// and the states, flows and objects the roof's prefabs hold.
	/// </summary>
	public abstract class RoofTest : GameTest
	{
		/// <summary>
		/// Assigned inside the scene action, so it stays null until Roof's scene has been built.
		/// </summary>
		protected TaskController _character;
		protected AnimationSwitcher _switcher;
		/// <summary>
		/// The "model" child of the player, the object that carries the ToolAnimationController.
		/// </summary>
		protected GameObject _model;

		/// <summary>A condition state under parent, as the prefabs hold them (gameEvents serialized empty).</summary>
		protected static T Condition<T>(GameObject parent, ActionTypes action, ToolTypes tool, ActionController controller, int times = 1, float duration = 0.5f) where T : ConditionState
		{
			// The state is named after the action and the tool, so Condition(go, UseTool,
			// ToolTypes.Seed, ...) gives a state named "UseTool.Seed".
			var state = State<T>(parent, action + "." + tool);
			state.availableAction = new AvailableAction(action, tool, ToolTypes.None);
			state.availableAction.duration = duration;
			state.actionController = controller;
			// Target passes 1000 here, while Pot uses the default of 1.
			state.countOfTimesToComplete = times;
			return state;
		}

		/// <summary>
		/// The states go into the flow in the order they are given.
		/// </summary>
		protected static StateManager Flow(GameObject go, params AbstractState[] states)
		{
			var manager = go.AddComponent<StateManager>();
			manager.stateFlow = states;
			return manager;
		}

		/// <summary>An object to work on: its controller and a flow of one repeatable state taking the action.</summary>
		protected static ActionController Target<T>(string name, Vector3 position, ActionTypes action, ToolTypes tool, ActionControllerTypes type) where T : ActionController
		{
			var go = new GameObject(name);
			go.transform.position = position;
			go.AddComponent<MouseDispatcher>();
			go.AddComponent<SharedData>().lot = new Lot();
			var controller = go.AddComponent<T>();
			controller.actionControllerType = type;
			// A single working place at (0, -20).
			controller.workingPlaces = new Vector3[] { new Vector3(0f, -20f) };
			// With 1000 completions needed, repeated Work calls on the same target keep running
			// this one state.
			controller.stateManager = Flow(go, Condition<ConditionState>(go, action, tool, controller, 1000));
			return controller;
		}

		protected static T Sprite<T>(GameObject parent, string name, params string[] sprites) where T : tk2dBaseSprite
		{
			var sprite = Child<T>(parent, name);
			tk2dSpriteCollectionData collection = sprite.gameObject.AddComponent<tk2dSpriteCollectionData>();
			// One definition per sprite name, in the given order; with no names the collection is
			// empty, as it is for the pot's shadow.
			collection.spriteDefinitions = Array.ConvertAll(sprites, n => new tk2dSpriteDefinition { name = n });
			sprite.collection = collection;
			return sprite;
		}

		/// <summary>The pot's parts on go: free until a seed is planted, then used until it is reset.</summary>
		protected static Pot Pot(GameObject go)
		{
			go.AddComponent<SharedData>().lot = new Lot();
			var controller = go.AddComponent<PotActionController>();
			controller.workingPlaces = new Vector3[] { new Vector3(0f, -20f) };
			// The free state takes a seed and the used state takes Reset with any tool; each one
			// names the other as its next state, so the pot cycles free, used, free.
			var free = Condition<ConditionState>(go, UseTool, ToolTypes.Seed, controller);
			var used = Condition<PotUsedConditionState>(go, Reset, ToolTypes.Any, controller);
			free.nextState = used;
			used.nextState = free;
			controller.stateManager = Flow(go, free, used);
			controller.potFreeState = free;
			controller.potUsedState = used;
			var pot = go.AddComponent<Pot>();
			// Every family is allowed and none is disallowed, so any seed passes the pot's checks.
			pot.allowedSeeds = new List<FruitFamilyTypes> { FruitFamilyTypes.Any };
			pot.disallowedSeeds = new List<FruitFamilyTypes>();
			pot.freeState = free;
			pot.usedState = used;
			pot.controlledStates = new AbstractState[] { free, used };
			pot.spriteShadow = Sprite<tk2dSprite>(go, "shadow");
			return pot;
		}

		protected static PlantStateDescriptor Stage(PlantStateTypes type, float duration = -1f, int times = 1)
		{
			// Unless the caller says otherwise, a stage has a duration of -1 and completes after
			// one time; its animation and effect settings are empty objects.
			return new PlantStateDescriptor { stateType = type, _stateSettings = new StateSettings { duration = duration, timesToComplete = times },
				_animationSettings = new PlantAnimationSettings(), _effectSettings = new PlantEffectSettings { _effectPosition = new Position() } };
		}

		/// <summary>The level's managers and the character; build adds the test's objects (Awake runs after all).
		/// A next level keeps the saved places. A level is the first one, loaded by the workflow's Play.</summary>
		protected void Roof(Action build = null, bool nextLevel = false, bool level = false)
		{
			GameService.instance.Reset();
			GameService.instance.mode = GameModes.Play;
			var player = PlayerService.instance;
			// Both hands are emptied, so no test starts out holding a tool.
			player.playerHands[0] = player.playerHands[1] = null;
			player.ResetActions();
			player.installToolActionCounter = 0;
			player.animalStocks.Clear();
			player.canSellRabbit = false;
			GameService.instance.canLoadPositions = true;
			// Saved positions and the upgrade descriptor are cleared only for a fresh start;
			// passing nextLevel keeps them from the level before.
			if (!nextLevel)
			{
				RoofData.positionSaver.Clear();
				GameService.instance.gameProgress.profile.profileProgress.progressData._canUpgradeDescriptor = null;
			}
			// Both prefabs are registered before the scene is built.
			Host.CreatePrefab("gui.tips.player.prefab", tips =>
			{
				var playerTips = tips.AddComponent<PlayerTips>();
				playerTips.spriteIcon = Child<UISprite>(tips, "icon");
				playerTips.spriteArrow = Child<UISprite>(tips, "arrow");
			});
			Host.CreatePrefab("task.icon.number.prefab", icon => icon.AddComponent<TaskIcon>().labelNumber = Child<UILabel>(icon, "label"));
			Action scene = () =>
			{
				var camera = new GameObject("camera");
				// Unity's Camera.main finds the camera through this tag.
				camera.tag = "MainCamera";
				var lens = camera.AddComponent<Camera>();
				lens.orthographic = true;
				// An orthographic size of 540 makes the view 1080 units tall.
				lens.orthographicSize = 540f;
				var managers = new GameObject("managers");
				managers.AddComponent<EffectManager>().effects = new EffectDescriptor[0];
				managers.AddComponent<SoundManager>();
				managers.AddComponent<RoofManager>().startMoney = 100;
				managers.AddComponent<TicketManager>();
				var fruits = managers.AddComponent<FruitSettingsManager>();
				fruits.fruitFamilySettings.Add(new FruitFamilySettings { family = FruitFamilyTypes.Vegetable, fruits = { FruitTypes.Tomato, FruitTypes.Carrot } });
				fruits.fruitSettings.Add(new FruitSettings { fruitType = FruitTypes.Tomato, rndQuestTipsDescription = "Tomatoes" });
				fruits.fruitSettings.Add(new FruitSettings { fruitType = FruitTypes.Carrot, rndQuestTipsDescription = "Carrots" });
				var shop = managers.AddComponent<ShopManager>();
				shop.shelfs = new ShelfTypes[0];
				var prices = managers.AddComponent<PriceManager>();
				prices.productsToSell = new[] { new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Tomato, price = 2.5f },
					new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Carrot, price = 4f } };
				prices.productsToBuy = new ProductBuyDescriptor[0];
				shop.priceManager = prices;
				var multiaction = managers.AddComponent<MultiactionController>();
				multiaction.allowedMultiactions = new List<AvailableAction>();
				var gui = new GameObject("gui");
				gui.AddComponent<GuiManager>();
				gui.AddComponent<GuiDispatcher>().roof = new GameObject("roof");
				// The player object is a child named "player" under "roof.objects".
				var player = Child<Transform>(new GameObject("roof.objects"), "player").gameObject;
				player.AddComponent<Player>();
				_character = player.AddComponent<TaskController>();
				// The run, walk, move and turn speeds are set very high, so a walk or a turn takes
				// only a few frames.
				_character.runSpeed = _character.walkSpeed = 1000f;
				player.AddComponent<Movable>().speed = 1000f;
				player.AddComponent<RotationController>();
				var rotable = player.AddComponent<Rotable>();
				rotable.targetObject = player.transform;
				rotable.axisVertex = Child<Transform>(player, "axis");
				rotable.speed = 100000f;
				player.AddComponent<SharedData>().lot = new Lot();
				_switcher = player.AddComponent<AnimationSwitcher>();
				_switcher.seeds = new Transform[0];
				_switcher.basketParent = Child<Transform>(player, "hand.basket");
				_switcher.canParent = Child<Transform>(player, "hand.can");
				_switcher.seedParent = Child<Transform>(player, "hand.seed");
				// A single descriptor plays "take" whenever any tool is taken.
				_switcher.animationDescriptors = new[] { new AnimationDescriptor { action = new AvailableAction(TakeTool, ToolTypes.Any, ToolTypes.None), animationName = "take", specifyTarget = false } };
				_model = Child<ToolAnimationController>(player, "model").gameObject;
				_character.playerHelpTipsAtlas = Child<UIAtlas>(player, "atlas.help");
				_character.playerTipsTimeController = Child<TimeController>(player, "tips.timer");
				// The test's build runs after the character and all managers exist, so it can
				// refer to _character, _switcher and _model.
				if (build != null) build();
			};
			// Loading through FlowTests.Level runs no frames here; the scene path below runs two
			// frames itself.
			if (level)
				FlowTests.Level(LevelTypes.Level_1, scene);
			else
			{
				Host.LoadScene("level.roof", scene);
				Frames(2);
			}
		}

		/// <summary>
		/// Read through the current profile on every access, so it follows a profile that a test
		/// has swapped in.
		/// </summary>
		protected static RoofProgressData RoofData { get { return GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData; } }

		protected static LevelProgressData Progress { get { return GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData; } }

		protected static float Money { get { return Progress.money; } }

		/// <summary>Queues the work on target the way a tap on it does, and runs frames until the queue is done.</summary>
		protected void Work(ActionController target)
		{
			// Each frame is checked against the queue; if the work takes more than 300 frames, the
			// assertion below fails.
			target.AddTasks();
			for (int i = 0; i < 300 && _character.workingTasks.Count > 0; i++)
			{
				Frames(1);
			}
			Assert.Empty(_character.workingTasks);
		}

		protected static void Take(Tool tool)
		{
			// Fails the test when TakeTool returns false.
			Assert.True(PlayerService.instance.TakeTool(tool, false, false));
		}

		/// <summary>
		/// No test may leave an exception logged; then the level ends as leaving it does, so its objects'
		/// OnDestroy take their handlers off the game's services before the world is emptied.
		/// </summary>
		public override void Dispose()
		{
			// The log is joined before base.Dispose and asserted after it. If the assertion came
			// first, a failure would throw and the level's teardown would never run.
			string errors = string.Join("\n", Host.exceptions);
			base.Dispose();
			Assert.True(errors.Length == 0, errors);
		}
	}
}
