/*
 * Exercises the roof's objects (tips, tools, pots and stands, areas, the placement grid and
 * decorations) by building them in code inside Roof(...), then driving them with pointer messages
 * sent through UICamera, advancing frames and asserting on states, positions, grid cells and GUI
 * labels. The factory helpers at the top wire each object's components and state flows by hand, so
 * every test controls exactly which states and actions exist. Grid() fixes a 200 × 100 field of
 * 20-unit cells, and raw cells are read as cells[row, column] with row = y / 20 and column = x /
 * 20 (both rounded down), so (125, 65) maps to cells[3, 6] and snaps to (120, 60). Tests that
 * cross levels call RoofData.positionSaver.Save(), rebuild with Roof(build, true), then Load(),
 * and only after Load() do saved positions, upgrades and opened areas show again.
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
	/// Objects on the roof: tips, pots and stands, installed tools, areas, tool looks and places,
	/// warnings and decorations. Each test builds the roof as the level scene holds it (as PlayTests does).
	/// </summary>
	public class PlayObjectsTests : RoofTest
	{
		#region The roof

		/// <summary>A tool in its box: TakeTool there; in the hands PutTool and the given actions.</summary>
		private static T Tool<T>(GameObject box, ToolTypes type, int times, params ActionTypes[] uses) where T : Tool
		{
			// The tool lives on a child of the box named after its type, so two tools can share
			// one box, as the seed and the hoe do below.
			var tool = Child<T>(box, type.ToString());
			var go = tool.gameObject;
			// The prefab links its shared data, so an upgradable tool finds its lot on Awake.
			(tool._sharedData = go.AddComponent<SharedData>()).lot = new Lot { objectType = ShelfTypes.Tools };
			// One controller serves the inbox, hands and use conditions alike; with no working
			// places the character does not walk anywhere before acting.
			var controller = go.AddComponent<ToolActionController>();
			controller.workingPlaces = new Vector3[0];
			// Inbox condition: TakeTool on this tool type moves the flow on to inhands, which is
			// linked on the next lines.
			var inbox = Condition<ConditionState>(go, TakeTool, type, controller);
			var inhands = State<ComposeState>(go, "inhands");
			// PutTool is a child of inhands and leads back to inbox, closing the take/put cycle.
			var put = Condition<ConditionState>(inhands.gameObject, PutTool, type, controller);
			put.nextState = inbox;
			// Each extra action becomes its own condition under inhands, usable `times` times; a
			// test that needs a different next state afterwards finds that condition by its action
			// type and relinks it.
			foreach (ActionTypes use in uses)
			{
				Condition<ConditionState>(inhands.gameObject, use, type, controller, times);
			}
			inbox.nextState = inhands;
			// The flow lists inbox first and inhands second, so the tool starts in its box.
			controller.stateManager = Flow(go, inbox, inhands);
			tool.actionController = controller;
			tool.inboxState = inbox;
			tool.inhandsState = inhands;
			tool.toolType = type;
			// Tools go to the second hand, which is why tests read
			// PlayerService.instance.playerHands[1].
			tool.hand = Hands.Second;
			return tool;
		}

		/// <summary>A grid of 10 × 5 cells of 20 × 20 over (0, 0)-(200, 100), with or without its raw cells.</summary>
		private static GFieldController Grid(bool raw = true)
		{
			var go = new GameObject("grid");
			if (raw) go.AddComponent<RawGFieldController>();
			var field = go.AddComponent<GField>();
			field.pixelsWidth = 200; field.pixelsHeight = 100; field.columns = 10; field.rows = 5;
			// The center is half the pixel size, which puts the field's corners at (0, 0) and
			// (200, 100), and 200 / 10 = 100 / 5 = 20 gives square cells.
			field.center = new Vector3(100f, 50f);
			return go.AddComponent<GFieldController>();
		}

		/// <summary>
		/// Adds a grid item of the given cell type that may lie only over Roof cells and names no
		/// disallowed types, so it counts any cell already taken by another item as blocked.
		/// </summary>
		private static GFieldItem Item(GameObject go, RawGField.GameCellType type)
		{
			var item = go.AddComponent<GFieldItem>();
			item._itemType = type;
			item._allowedOverlapped = new List<RawGField.GameCellType> { RawGField.GameCellType.Roof };
			item._disallowedOverlapped = new List<RawGField.GameCellType>();
			return item;
		}

		/// <summary>A bench at (20, 20) that the pointer can drag over the grid.</summary>
		private static GameObject Bench()
		{
			// At (20, 20) the bench takes cells[1, 1]: y 20 / 20 = row 1, x 20 / 20 = column 1.
			var bench = new GameObject("bench");
			bench.transform.position = new Vector3(20f, 20f);
			bench.AddComponent<MouseDispatcher>();
			// DraggingController and the drag tests read the dragging flag on SharedData, so the
			// bench needs it and a lot.
			bench.AddComponent<SharedData>().lot = new Lot();
			bench.AddComponent<DraggingController>();
			bench.AddComponent<Dragable>();
			Item(bench, RawGField.GameCellType.Decoration);
			return bench;
		}

		/// <summary>Presses on go and drags it with the pointer over the world point to.</summary>
		private static void Drag(GameObject go, Vector3 to)
		{
			// The order matters: press first, then drag, then move the pointer, so that the next
			// frames see a dragging object and a new pointer position.
			UICamera.Deliver(go, "OnPress", true);
			UICamera.Deliver(go, "OnDrag", Vector2.one);
			Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		}

		#endregion

		#region Tips

		/// <summary>A hover tip under go, loaded from the prefab name as the object's TipsController does.</summary>
		private static TipsController Tip(GameObject go, string prefab)
		{
			// The tip prefab is found by name, so each test registers it through Host.CreatePrefab
			// before the roof is built.
			var tips = go.AddComponent<TipsController>();
			tips.prefabName = prefab;
			// Tips are parented under tips.root/tips on the object, and the tests find them with
			// GetComponentInChildren.
			tips.parentObject = Child<Transform>(Child<Transform>(go, "tips.root").gameObject, "tips");
			// The tip appears only after the pointer has hovered for 0.1 s, which is why Hover
			// waits ten frames after the hover message.
			tips.appearEnterTime = 0.1f;
			return tips;
		}

		private static void Hover(GameObject go)
		{
			// One frame first lets objects created by Roof finish starting before the hover
			// arrives.
			Frames(1);
			UICamera.Deliver(go, "OnHover", true);
			Frames(10);
		}

		[Fact]
		public void HoveringAPlantShowsItsNamePriceTimeToRipeAndNeededTool()
		{
			// The prefab holds the title, price, icon and arrow, and a status switcher with time,
			// basket, can, hoe and soil boxes; the plant picks which box shows from its current
			// stage.
			Host.CreatePrefab("gui.tips.plant.prefab", go =>
			{
				var tips = go.AddComponent<PlantTips>();
				tips.labelTitle = Child<UILabel>(go, "title");
				tips.labelPriceValue = Child<UILabel>(go, "price");
				tips.spriteIcon = Child<UISprite>(go, "icon");
				tips.spriteArrow = Child<UISprite>(go, "arrow");
				var status = Child<UITimeIconSwitcher>(go, "status");
				status.goTimeBox = Child<Transform>(status.gameObject, "time").gameObject;
				status.goBasketIconBox = Child<Transform>(status.gameObject, "basket").gameObject;
				status.goCanIconBox = Child<Transform>(status.gameObject, "can").gameObject;
				status.goHoeIconBox = Child<Transform>(status.gameObject, "hoe").gameObject;
				status.goSoilIconBox = Child<Transform>(status.gameObject, "soil").gameObject;
				status.labelTime = Child<UILabel>(status.goTimeBox, "label");
				tips.swStatus = status;
			});
			Plant plant = null;
			Roof(() =>
			{
				var go = new GameObject("plant");
				plant = go.AddComponent<Plant>();
				plant.fruit = FruitTypes.Tomato;
				plant.model.fruitType = FruitTypes.Tomato;
				plant.spriteStatusIcon = Sprite<tk2dAnimatedSprite>(go, "icon", "ico-2-0000", "ico-5-0000");
				plant.spriteWeed = Sprite<tk2dSprite>(go, "weed");
				// Stages run Grow 150 s, Grow 45 s, NeedWater, then GatherFruit; the first time
				// shown is therefore 150 + 45 = 195 s = 3:15.
				plant.model.stateManager.stateDescriptors = new List<PlantStateDescriptor> { Stage(PlantStateTypes.Grow, 150f), Stage(PlantStateTypes.Grow, 45f), Stage(PlantStateTypes.NeedWater), Stage(PlantStateTypes.GatherFruit, -1f, 3) };
				var controller = go.AddComponent<PlantActionController>();
				controller._plant = plant;
				// The DEVExp flag is set to true on both the controller and the plant.
				controller.DEVExp = plant.DEVExp = true;
				controller.workingPlaces = new Vector3[0];
				// Empty state arrays: no tool stage is wired here, so the test only sees how the
				// tip reads the stage list.
				controller.useCanStates = controller.useHoeStates = controller.useSoilStates = controller.gatherFruitsStates = new ConditionState[0];
				go.AddComponent<PlantDataModel>();
				Tip(go, "gui.tips.plant.prefab");
			});
			// The flow is activated by hand after the roof is built, which starts the first Grow
			// stage and its timer.
			plant.model.stateManager.Activate();
			Hover(plant.gameObject);
			var tip = plant.GetComponentInChildren<PlantTips>();
			Assert.True(tip.isShown);
			Assert.Equal("Tomatoes", tip.labelTitle.text);
			Assert.Equal("2", tip.labelPriceValue.text);
			Assert.True(tip.swStatus.goTimeBox.activeSelf);
			Assert.Equal("3:15", tip.swStatus.labelTime.text);
			// Frames(160, 1f) moves the clock on by 160 s, and the tip has hidden again by then;
			// 195 − 160 leaves 35 s, shown as 0:35 on the next hover.
			Frames(160, 1f);
			Assert.False(tip.isShown);
			Hover(plant.gameObject);
			Assert.Equal("0:35", tip.swStatus.labelTime.text);
			// 40 s more passes the 195 s of growing, so the plant needs water: the can icon
			// replaces the time box.
			Frames(40, 1f);
			Hover(plant.gameObject);
			Assert.True(tip.swStatus.goCanIconBox.activeSelf && !tip.swStatus.goTimeBox.activeSelf);
		}

		[Fact]
		public void TheBasketTipIsTitledByItsFirstProduct()
		{
			Host.CreatePrefab("gui.tips.basket.prefab", go =>
			{
				var tips = go.AddComponent<BasketTips>();
				tips.labelTitle = Child<UILabel>(go, "title");
				tips.spriteArrow = Child<UISprite>(go, "arrow");
			});
			Basket basket = null;
			Roof(() =>
			{
				// The basket is built with no extra actions; only its name and products feed the
				// tip.
				basket = Tool<Basket>(new GameObject("toolbox"), ToolTypes.Basket, 1);
				basket.gameObject.AddComponent<ToolDataModel>().toolName = "Basket";
				Tip(basket.gameObject, "gui.tips.basket.prefab");
			});
			Hover(basket.gameObject);
			var tip = basket.GetComponentInChildren<BasketTips>();
			// While the basket is empty the tip is titled by the tool's name from ToolDataModel.
			Assert.Equal("Basket", tip.labelTitle.text);
			// Ending the hover and waiting lets the tip hide, so the next hover shows it afresh
			// with the new title.
			UICamera.Deliver(basket.gameObject, "OnHover", false);
			Frames(10);
			Assert.False(tip.isShown);
			// Once it holds a product, the title comes from the first product (two tomatoes here)
			// instead of the tool's name.
			basket.AddProduct(FruitTypes.Tomato, 2);
			Hover(basket.gameObject);
			Assert.True(tip.isShown);
			Assert.Equal("Tomatoes", tip.labelTitle.text);
		}

		#endregion

		#region Tools

		[Fact]
		public void AnEmptyCanWarnsEverySecondTryAndTheWarningHidesAgain()
		{
			Can can = null;
			ActionController plant = null;
			WarnMessageController warn = null;
			Roof(() =>
			{
				// The configurator holds the prefabs for the warning dialog and tip, which
				// WarnMessageController builds from.
				var configurator = new GameObject("gui.configurator").AddComponent<GuiConfigurator>();
				configurator.tipPrefab = Host.CreatePrefab("gui.tip.prefab", go => go.AddComponent<Tips>());
				configurator.messageDialogPrefab = Host.CreatePrefab("gui.warn.message.prefab", go => go.AddComponent<WarnMessage>().labelMessage = Child<UILabel>(go, "label"));
				can = Tool<Can>(new GameObject("toolbox"), ToolTypes.Can, 1, UseTool);
				// Used once, the can's flow goes on to its empty state, which only refills it.
				var use = can.inhandsState.GetComponentsInChildren<ConditionState>().Single(s => s.availableAction.actionType == UseTool);
				var empty = Condition<ConditionState>(can.gameObject, ReloadTool, ToolTypes.Can, can.actionController);
				use.nextState = empty;
				// The flow is rebuilt to list the empty state as well.
				can.actionController.stateManager.stateFlow = new AbstractState[] { can.inboxState, can.inhandsState, empty };
				// One use of water, so the first Work empties the can.
				can.canFilled = 1;
				warn = can.gameObject.AddComponent<WarnMessageController>();
				warn.message = "The can is empty";
				warn.targetAction = new AvailableAction(UseTool, ToolTypes.Can, ToolTypes.None);
				// MinValue makes the warning depend on the can being at its lowest fill rather
				// than on any use.
				warn.condition = ConditionTypes.MinValue;
				// The warning dialog is created under the can, where the test looks for it.
				warn.guiParentObject = can.gameObject;
				plant = Target<ActionController>("plant", new Vector3(0f, 100f), UseTool, ToolTypes.Can, ActionControllerTypes.None);
			});
			Take(can);
			// First use takes the only filling: filled drops from 1 to 0.
			Work(plant);
			Assert.Equal(0, can.filled);
			// The first use on an empty can shows no warning after ten frames.
			Work(plant);
			Frames(10);
			Assert.Null(can.GetComponentInChildren<WarnMessage>());
			// The next use on the empty can does show it within four frames.
			Work(plant);
			Frames(4);
			var message = can.GetComponentInChildren<WarnMessage>();
			Assert.Equal("The can is empty", message.labelMessage.text);
			// Forty frames later the message has gone from under the can on its own.
			Frames(40);
			Assert.Null(can.GetComponentInChildren<WarnMessage>());
		}

		[Fact]
		public void ClickingItsStandPutsTheToolBackThere()
		{
			Basket basket = null;
			GameObject stand = null;
			Roof(() =>
			{
				// A grid is needed so the basket's and stand's grid items have cells to sit on.
				Grid();
				basket = Tool<Basket>(new GameObject("toolbox"), ToolTypes.Basket, 1);
				// High speed lets the basket reach the hand, and later the stand, within the 30
				// frames waited.
				basket.gameObject.AddComponent<Movable>().speed = 1000f;
				Item(basket.gameObject, RawGField.GameCellType.Basket);
				basket.transform.position = new Vector3(50f, 30f);
				var area = Child<ToolArea>(basket.gameObject, "area");
				// The stand is a child of the tool's area and carries its own input dispatcher, so
				// clicking it reaches the area rather than the tool.
				stand = Child<Transform>(area.gameObject, "stand").gameObject;
				Item(stand, RawGField.GameCellType.ToolArea);
				area.standInputDispatcher = stand.AddComponent<MouseDispatcher>();
			});
			Take(basket);
			// After taking, the basket is parented to the character, not left in its box.
			Frames(30);
			Assert.Same(_character.transform, basket.transform.parent);
			// The stand is moved after building, and the basket lands at the stand's new place,
			// (120, 60), rather than its start at (50, 30).
			stand.transform.position = new Vector3(120f, 60f);
			UICamera.Click(stand);
			Frames(30);
			// Putting back empties hand 1 and returns the flow to the inbox state.
			Assert.Null(PlayerService.instance.playerHands[1]);
			Assert.True(basket.inboxState.isActive);
			Assert.Equal(new Vector2(120f, 60f), (Vector2)basket.transform.position);
		}

		/// <summary>A can as its prefab holds it: a 2D look in the box, a 3D model in the hand, fill marks and a stand.</summary>
		private static Can ViewedCan(GameObject box)
		{
			// 1000 uses so the can does not run out during a test; UseTool is its only extra
			// action.
			var can = Tool<Can>(box, ToolTypes.Can, 1000, UseTool);
			var go = can.gameObject;
			can.upgradable = true;
			can._2dSprite = Sprite<tk2dSprite>(go, "2d", "can.0", "can.1", "can.2");
			can._2d = can._2dSprite.transform;
			// Level names line up with the 2D sprite's frames, so the upgrade level picks the box
			// look.
			can._2dLevels = new[] { "can.0", "can.1", "can.2" };
			// The 3D look is a separate child whose scale is swapped with the 2D look's when the
			// can changes hands.
			can._3d = Child<Transform>(go, "3d");
			var model = go.AddComponent<_3DController>();
			model.go3dModel = can._3d;
			model.goParent = go.transform;
			var fill = go.AddComponent<FilledViewController>();
			// Three fill marks; the scale of each (one or zero) shows whether that much water is
			// in the can.
			fill.filledLevels = new[] { Child<Transform>(go, "fill.0"), Child<Transform>(go, "fill.1"), Child<Transform>(go, "fill.2") };
			// Following the mouse stays off so the test moves the can only through the flow.
			go.AddComponent<MouseFollowingController>().enabled = false;
			var area = Child<ToolArea>(go, "area");
			Item(go, RawGField.GameCellType.Can);
			// The stand gets its own ToolArea grid item, separate from the can's own Can item.
			Item(Child<Transform>(area.gameObject, "stand").gameObject, RawGField.GameCellType.ToolArea);
			return can;
		}

		private static Vector3[] Scales(params Transform[] parts)
		{
			// Only local scales are compared, since the can shows or hides its parts by scaling
			// them to one or zero.
			return Array.ConvertAll(parts, p => p.localScale);
		}

		[Fact]
		public void TheCanShowsItsBoxOrHandLookItsFillAndItsUpgrade()
		{
			Can can = null;
			Roof(() =>
			{
				Grid();
				can = ViewedCan(new GameObject("toolbox"));
				// One filling: only the first fill mark is at full scale.
				can.canFilled = 1;
			});
			var fill = can.GetComponent<FilledViewController>().filledLevels;
			Assert.Equal(new[] { Vector3.one, Vector3.zero, Vector3.zero }, Scales(fill));
			// In the box the 2D look shows and the 3D model is hidden.
			Assert.Equal(new[] { Vector3.one, Vector3.zero }, Scales(can._2d, can._3d));
			// A 5 s duration on the take action keeps the take running, so the swap happens only
			// when the OnTakeTool message is sent below.
			can.inboxState.GetComponent<ConditionState>().availableAction.duration = 5f;
			can.actionController.AddTasks();
			Frames(30);
			// OnTakeTool on the character model completes the take: the can goes to hand 1, the 3D
			// look shows and hangs under the switcher's can parent.
			_model.SendMessage("OnTakeTool");
			Assert.Same(can, PlayerService.instance.playerHands[1]);
			Assert.Equal(new[] { Vector3.zero, Vector3.one }, Scales(can._2d, can._3d));
			Assert.Same(_switcher.canParent, can._3d.parent);

			// Upgrade takes level, capacity and repeat in that order, as the next assertion reads
			// them back.
			can.Upgrade(7, 6, 2);
			Assert.Equal(new[] { 7, 6, 2 }, new[] { can.level, can.capacity, can.repeat });
			// The 2D sprite follows the new level's look.
			Assert.Equal(2, can._2dSprite.spriteId);
			// After the upgrade all three fill marks are at zero scale.
			Assert.Equal(new[] { Vector3.zero, Vector3.zero, Vector3.zero }, Scales(fill));
		}

		[Fact]
		public void TheCanKeepsItsPlaceAndUpgradeOnTheNextLevel()
		{
			Can can = null;
			Roof(() =>
			{
				Grid();
				can = ViewedCan(new GameObject("toolbox"));
			});
			// Only the area's grid item is moved; the can itself goes to this position on the next
			// level.
			can.GetComponentInChildren<ToolArea>().gFieldItem.transform.position = new Vector3(140f, 60f);
			can.Upgrade(3, 5, 2);
			// Saving before the rebuild keeps the area's position and the upgrade; Roof(..., true)
			// then builds a fresh can that has neither until Load.
			RoofData.positionSaver.Save();
			Roof(() =>
			{
				Grid();
				can = ViewedCan(new GameObject("toolbox"));
			}, true);
			RoofData.positionSaver.Load();
			Assert.Equal(new Vector2(140f, 60f), (Vector2)can.transform.position);
			Assert.Equal(new[] { 3, 5, 2 }, new[] { can.level, can.capacity, can.repeat });
		}

		[Fact]
		public void AnInstalledLampStaysOnItsTargetUntilItsTimeIsUp()
		{
			Lamp lamp = null;
			ActionController bed = null;
			Roof(() =>
			{
				Grid();
				lamp = Tool<Lamp>(new GameObject("toolbox"), ToolTypes.Lamp, 1, InstallTool);
				Item(lamp.gameObject, RawGField.GameCellType.Lamp);
				var lit = State<TimeState>(lamp.gameObject, "lit");
				// Once installed, the lamp stays lit for 5 s in this TimeState.
				lit.durationTime = 5f;
				// Installing leads from inhands to lit instead of back to the box.
				lamp.inhandsState.GetComponentsInChildren<ConditionState>().Single(s => s.availableAction.actionType == InstallTool).nextState = lit;
				lamp.actionController.stateManager.stateFlow = new AbstractState[] { lamp.inboxState, lamp.inhandsState, lit };
				var lights = lamp.gameObject.AddComponent<LampStateController>();
				// While lit is active the lamp marks its target as lit and scales its light by
				// 1.5.
				lights.onPlantState = lit;
				lights.lampScale = 1.5f;
				lights.controlledStates = new AbstractState[] { lit };
				bed = Target<ActionController>("bed", new Vector3(110f, 50f), InstallTool, ToolTypes.Lamp, ActionControllerTypes.None);
			});
			Take(lamp);
			// Taking the lamp adds one to the player's install counter; installing it takes that
			// one away again.
			Assert.Equal(1, PlayerService.instance.installToolActionCounter);
			Work(bed);
			Assert.Null(PlayerService.instance.playerHands[1]);
			// Installed, the lamp leaves the hand and is reparented under the bed.
			Assert.Same(bed.transform, lamp.transform.parent);
			Assert.Equal(0, PlayerService.instance.installToolActionCounter);
			Assert.True(bed.sharedData.isLampInstalled);
			Assert.Equal(1.5f, bed.sharedData.lampScale);
			// When the lit state's time runs out, the bed is no longer lit and the lamp object is
			// destroyed; Unity's == reports a destroyed object as null.
			Frames(160);
			Assert.False(bed.sharedData.isLampInstalled);
			Assert.True(lamp == null);
		}

		#endregion

		#region Pots and stands

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheHoeDigsAPlantOutOnlyWhenTheDialogIsAnsweredOk(bool ok)
		{
			// The dialog's "don't ask" checkbox is wired even though this test answers through
			// OnOk or OnCancel.
			Host.CreatePrefab("gui.dialog.delete.plant.prefab", go => go.AddComponent<DeletePlantDialog>().cbDontAsk = Child<UICheckbox>(go, "dont.ask"));
			Host.CreatePrefab("plant.carrot", go =>
			{
				var plant = go.AddComponent<Plant>();
				plant.fruit = FruitTypes.Carrot;
				var controller = go.AddComponent<PlantActionController>();
				controller._plant = plant;
				controller.workingPlaces = new Vector3[0];
				controller.useCanStates = controller.useHoeStates = controller.useSoilStates = controller.gatherFruitsStates = new ConditionState[0];
				go.AddComponent<PlantDataModel>();
				// The carrot's only state takes the hoe's UseToolExt; completing it destroys the
				// plant through DestroyByCompleteStateController.
				var growing = Condition<ConditionState>(go, UseToolExt, ToolTypes.Hoe, controller);
				controller.stateManager = Flow(go, growing);
				go.AddComponent<DestroyByCompleteStateController>().controlledStates = new AbstractState[] { growing };
			});
			Seed seed = null;
			HaulmBasket hoe = null;
			Pot pot = null;
			Roof(() =>
			{
				var box = new GameObject("toolbox");
				// Seed and hoe share one box; each lives on a child named after its own type.
				seed = Tool<Seed>(box, ToolTypes.Seed, 1000, UseTool);
				seed.product = FruitTypes.Carrot;
				seed.plantPrefabName = "plant.carrot";
				hoe = Tool<HaulmBasket>(box, ToolTypes.Hoe, 1000, UseToolExt);
				pot = PotObject(null, "pot");
				// The pot is placed away from the grid, and no grid is built here.
				pot.transform.position = new Vector3(-150f, 80f);
			});
			Take(seed);
			// Planting the seed in the pot creates the carrot from the plant.carrot prefab.
			Work(pot.potActionController);
			// The static flag makes the hoe ask through the delete dialog before digging.
			PlantActionController.lastShowDeletePlantDialog = true;
			Take(hoe);
			Frames(2);
			UICamera.Click(pot.gameObject);
			var dialog = (DeletePlantDialog)Object.FindObjectOfType(typeof(DeletePlantDialog));
			// While the dialog waits, the plant stays and the character keeps exactly one pending
			// task.
			Frames(60);
			Assert.NotNull(pot.GetComponentInChildren<Plant>());
			Assert.Single(_character.workingTasks);
			// The answer is sent as a message to the dialog, as its buttons would send it.
			dialog.SendMessage(ok ? "OnOk" : "OnCancel", dialog.gameObject);
			Frames(30);
			Assert.Empty(_character.workingTasks);
			Assert.Equal(ok, pot.GetComponentInChildren<Plant>() == null);
			// Digging out counts as one use on the hoe; cancelling leaves the hoe unused and the
			// pot still in use.
			Assert.Equal(ok ? 1 : 0, hoe.filled);
			Assert.Equal(ok, pot.potActionController.potFreeState.isActive);
		}

		/// <summary>A pot: free until planted, then used; its grid item sits on a child that follows it.</summary>
		private static Pot PotObject(GameObject parent, string name, bool broken = false)
		{
			// The pot's object carries a MouseDispatcher and is created under the given parent,
			// which may be null for a loose pot.
			var go = Child<MouseDispatcher>(parent, name).gameObject;
			go.AddComponent<BoxCollider>();
			// Pot(go) builds the pot with its free and used states, which the broken branch below
			// reuses.
			var pot = Pot(go);
			if (broken)
			{
				var controller = go.GetComponent<PotActionController>();
				var free = pot.freeState;
				var used = pot.usedState;
				// A broken pot takes Repair for 2 s and then becomes free.
				var brokenState = Condition<ConditionState>(go, Repair, ToolTypes.None, controller, 1, 2f);
				brokenState.nextState = free;
				// The broken state is listed first in the flow, so a broken pot starts broken.
				controller.stateManager.stateFlow = new AbstractState[] { brokenState, free, used };
				pot.brokenState = brokenState;
				pot.controlledStates = new AbstractState[] { brokenState, free, used };
				// The slider shows repair progress; background and foreground are shown or hidden
				// with it.
				var slider = pot.sliderTimeController = Child<SliderTimeController>(go, "slider");
				slider.slider = Child<UISlider>(slider.gameObject, "bar");
				slider.goBackground = Child<Transform>(slider.gameObject, "back").gameObject;
				slider.goForeground = Child<Transform>(slider.gameObject, "fore").gameObject;
			}
			// The grid item sits on a child, so the stand can take it as one of its field children
			// while the pot's object stays in the slot.
			var grid = Child<GFieldPositonController>(go, "grid");
			grid.gFieldItem = Item(grid.gameObject, RawGField.GameCellType.Pot);
			pot.gFieldPositionController = grid;
			return pot;
		}

		private static PotStandRotateDescriptor Turn(string suffix, Vector3 first, Vector3 second)
		{
			// Each layout has its own normal and broken animations, the two slot positions, and
			// the slider over the first slot.
			return new PotStandRotateDescriptor { normalAnimation = "normal" + suffix, brokenAnimation = "broken" + suffix, potPositions = new[] { first, second }, sliderPosition = first, sliderSize = new Vector2(40f, 8f) };
		}

		/// <summary>A stand of two slots (the first holding a pot) over two cells, broken or whole; its broken state takes Repair.</summary>
		private static PotStand Stand(Vector3 position, bool broken)
		{
			var go = new GameObject("stand");
			go.transform.position = position;
			go.AddComponent<MouseDispatcher>();
			go.AddComponent<SharedData>().lot = new Lot();
			var controller = go.AddComponent<PotStandActionController>();
			// One working place 30 units below the stand, where the character repairs it.
			controller.workingPlaces = new Vector3[] { new Vector3(0f, -30f) };
			// Repair takes 1 s, then the stand goes to a long-lasting normal state.
			var brokenState = Condition<ConditionState>(go, Repair, ToolTypes.None, controller, 1, 1f);
			var normal = State<TimeState>(go, "normal");
			normal.durationTime = 1000f;
			brokenState.nextState = normal;
			controller.stateManager = Flow(go, brokenState, normal);
			// Whole stands skip the broken state by starting at index 1.
			controller.stateManager.startStateIndex = broken ? 0 : 1;
			var stand = go.AddComponent<PotStand>();
			controller.stand = stand;
			stand.potStandActionController = controller;
			stand.normalState = normal;
			stand.brokenState = brokenState;
			stand.controlledStates = new AbstractState[] { brokenState, normal };
			stand.sprite = Child<tk2dAnimatedSprite>(go, "sprite");
			(stand.boxCollider = go.AddComponent<BoxCollider>()).size = new Vector3(40f, 20f, 1f);
			stand.gFieldItem = Item(go, RawGField.GameCellType.PotStand);
			// Two cells wide, matching the two slots in the base layout.
			stand.gFieldItem.templateWidth = 2;
			stand.baseState = Turn("", new Vector3(-10f, 0f), new Vector3(10f, 0f));
			// The rotated layout stacks the slots vertically: (0, -10) and (0, 10) instead of
			// (-10, 0) and (10, 0).
			stand.rotatedState = Turn(".r", new Vector3(0f, -10f), new Vector3(0f, 10f));
			var slider = stand.sliderTimeController = Child<SliderTimeController>(go, "slider");
			slider.slider = Child<UISlider>(slider.gameObject, "bar");
			slider.goBackground = Child<Transform>(slider.gameObject, "back").gameObject;
			slider.goForeground = Child<Transform>(slider.gameObject, "fore").gameObject;
			stand.potPositions = new PotPosition[2];
			for (int i = 0; i < 2; i++)
			{
				var slot = stand.potPositions[i] = Child<PotPosition>(go, "slot." + i);
				slot.stand = stand;
				// Each slot's renderer marks a free place and is shown only in free-places mode.
				slot.place = slot.gameObject.AddComponent<MeshRenderer>();
			}
			// Only the first slot gets a pot, so slot 1 stays free.
			PotObject(stand.potPositions[0].gameObject, "pot");
			return stand;
		}

		[Fact]
		public void AStandBindsThePotInItsSlotAndShowsOnlyItsFreePlaces()
		{
			PotStand stand = null;
			Roof(() =>
			{
				Grid();
				stand = Stand(new Vector3(100f, 40f), false);
			});
			var pot = stand.GetComponentInChildren<Pot>();
			var slots = stand.potPositions;
			Assert.Same(slots[0], pot.potPosition);
			Assert.Same(slots[0].transform, pot.transform.parent);
			Assert.False(slots[0].isFree);
			// Binding hands the pot's grid item to the stand: it joins the stand's field children
			// and is reparented under the stand.
			Assert.Contains(pot.gFieldPositionController.gFieldItem, stand.gFieldItem.gFieldChildren);
			Assert.Same(stand.transform, pot.gFieldPositionController.gFieldItem.transform.parent);
			GameService.instance.statisticManager.ShowPotStandsFreePlaces(true);
			// Only slot 1 has no pot, so only its place is shown; turning the mode off hides both.
			Assert.Equal(new[] { false, true }, slots.Select(s => s.place.enabled));
			GameService.instance.statisticManager.ShowPotStandsFreePlaces(false);
			Assert.Equal(new[] { false, false }, slots.Select(s => s.place.enabled));
		}

		[Fact]
		public void AFieldItemCopiedOntoAnotherGivesItThePaddingRingOfItsSize()
		{
			var tool = Item(new GameObject("tool"), RawGField.GameCellType.Basket);
			// Padding asks for a ring of cells around the item's template.
			tool.hasPadding = true;
			tool.templateWidth = 2;
			tool.templateHeight = 2;
			var area = Item(new GameObject("area"), RawGField.GameCellType.ToolArea);
			Frames(1);
			// Copying onto another item gives it a ring around a 2 × 2 template: a 4 × 4 square
			// minus its inner 2 × 2 is 16 − 4 = 12 cells.
			tool.DublicateTo(area);
			Assert.Equal(12, area.paddingCell.Length);
		}

		[Fact]
		public void ABrokenStandIsRepairedUnderItsSliderAndIsThenNoLongerWorkedOn()
		{
			PotStand stand = null;
			// No grid is built for this test.
			Roof(() => stand = Stand(new Vector3(100f, 40f), true));
			Assert.True(stand.broken && stand.potStandActionController.enabled);
			Assert.Equal("broken", stand.brokenState.animationName);
			// AddTasks queues the repair just as a click would.
			stand.potStandActionController.AddTasks();
			Frames(20);
			Assert.True(stand.sliderTimeController.started);
			Assert.True(stand.sliderTimeController.goBackground.activeSelf);
			// Once repaired the character has no tasks left, the stand is whole, its controller is
			// off, and the slider is hidden.
			Frames(40);
			Assert.Empty(_character.workingTasks);
			Assert.False(stand.broken || stand.potStandActionController.enabled);
			Assert.False(stand.sliderTimeController.goBackground.activeSelf);
		}

		[Fact]
		public void AbortingTheRepairOfABrokenPotStopsItsSliderAndLeavesItBroken()
		{
			Pot pot = null;
			Roof(() => pot = PotObject(null, "pot", true));
			Assert.True(pot.broken);
			// While broken, the pot's shadow renderer is off.
			Assert.False(pot.spriteShadow.renderer.enabled);
			UICamera.Click(pot.gameObject);
			Frames(20);
			Assert.True(pot.sliderTimeController.started);
			// Touch id -2 is NGUI's right button; here it cancels the repair under way.
			UICamera.Click(pot.gameObject, -2);
			Frames(2);
			// Aborting stops the slider and drops the task without leaving the broken state.
			Assert.False(pot.sliderTimeController.started);
			Assert.True(pot.broken);
			Assert.Empty(_character.workingTasks);
		}

		[Fact]
		public void InRotateModeAClickTurnsTheStandAndARightClickTurnsItBack()
		{
			PotStand stand = null;
			Roof(() =>
			{
				Grid();
				var cursor = new GameObject("cursor").AddComponent<CursorManager>();
				cursor.rotateSpriteName = "rotate";
				Host.CreatePrefab("cursor.prefab", go =>
				{
					var sprite = go.AddComponent<tk2dSprite>();
					(sprite.collection = go.AddComponent<tk2dSpriteCollectionData>()).spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "arrow" }, new tk2dSpriteDefinition { name = "rotate" } };
				});
				stand = Stand(new Vector3(100f, 40f), false);
				// The rotation controller listens on the stand's own dispatcher.
				var rotation = stand.gameObject.AddComponent<PotStandRotationController>();
				rotation.inputDispatcher = stand.GetComponent<MouseDispatcher>();
				rotation.potStand = stand;
			});
			var pot = stand.GetComponentInChildren<Pot>();
			GameService.instance.mode = GameModes.RotateMode;
			// In rotate mode the pot's collider is off, so clicks go to the stand rather than the
			// pot.
			Assert.False(pot.collider.enabled);
			UICamera.Deliver(stand.gameObject, "OnHover", true);
			Assert.Equal(1, GameService.instance.cursorManager.spriteCursor.spriteId);
			UICamera.Click(stand.gameObject);
			Assert.True(stand.rotate);
			// Turning swaps the collider's width and height and switches to the ".r" layout's
			// animation and slot positions.
			Assert.Equal(new Vector3(20f, 40f, 1f), stand.boxCollider.size);
			Assert.Equal("normal.r", stand.normalState.animationName);
			Assert.Equal(new Vector3(0f, -10f), stand.potPositions[0].transform.localPosition);
			Assert.Equal(new Vector3(45f, 25f), pot.potActionController.workingPlaces[1]);
			UICamera.Click(stand.gameObject, -2);
			Assert.False(stand.rotate);
			Assert.Equal(new Vector3(40f, 20f, 1f), stand.boxCollider.size);
			Assert.Equal(new Vector3(-10f, 0f), stand.potPositions[0].transform.localPosition);
			// The unrotated stand's four working places, the lower two mirrored as the rotated ones are.
			Assert.Equal(new Vector3(-29f, -67f), pot.potActionController.workingPlaces[3]);
		}

		#endregion

		#region Areas

		[Fact]
		public void AnUnlockedLadderOpensItsAreasAndTheyStayOpenOnTheNextLevel()
		{
			GFieldController grid = null;
			GameObject locked = null, ladderArea = null;
			StateManager flow = null;
			// The whole level is built in one delegate so the same objects can be rebuilt for the
			// next level.
			Action build = () =>
			{
				grid = Grid();
				var go = new GameObject("ladder");
				go.transform.position = new Vector3(60f, 40f);
				(locked = new GameObject("locked.area")).transform.position = new Vector3(100f, 20f);
				Item(locked, RawGField.GameCellType.LockedArea);
				(ladderArea = new GameObject("ladder.area")).transform.position = new Vector3(20f, 20f);
				Item(ladderArea, RawGField.GameCellType.LadderArea);
				var ladder = go.AddComponent<LockedLadder>();
				ladder.ladderArea = ladderArea;
				ladder.lockedAreas.Add(locked);
				// Both states take action None with no controller, so only a direct ChangeState
				// moves the flow.
				var closed = Condition<ConditionState>(go, None, ToolTypes.None, null);
				var opened = Condition<LadderAreaConditionState>(go, None, ToolTypes.None, null);
				opened.lockAreasOnActivate = new GameObject[0];
				// Opening unlocks both areas and locks none.
				opened.unlockAreasOnActivate = new[] { locked, ladderArea };
				closed.nextState = opened;
				flow = Flow(go, closed, opened);
			};
			Roof(build);
			var cells = grid.gField.rawGFieldController.rawGField;
			Assert.Equal(RawGField.GameCellType.LockedArea, cells[1, 5]);
			// ChangeState moves from closed to opened, which deactivates both area objects and
			// frees their cells back to Roof.
			flow.ChangeState();
			Assert.False(locked.activeSelf || ladderArea.activeSelf);
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 5]);
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 1]);

			RoofData.positionSaver.Save();
			// The rebuilt level starts with the locked area active until Load restores the opened
			// state.
			Roof(build, true);
			cells = grid.gField.rawGFieldController.rawGField;
			Assert.True(locked.activeSelf);
			RoofData.positionSaver.Load();
			Assert.False(locked.activeSelf || ladderArea.activeSelf);
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 5]);
		}

		#endregion

		#region The grid

		[Fact]
		public void DraggingAnObjectMovesItFromCellToCellUnderThePointer()
		{
			GFieldController grid = null;
			GameObject bench = null;
			Roof(() =>
			{
				grid = Grid();
				bench = Bench();
			});
			var cells = grid.gField.rawGFieldController.rawGField;
			// The bench at (20, 20) holds cells[1, 1] before the drag.
			Assert.Equal(RawGField.GameCellType.Decoration, cells[1, 1]);
			Drag(bench, new Vector3(125f, 65f));
			Frames(2);
			Assert.True(bench.GetComponent<SharedData>().dragging);
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 1]);
			// The pointer at (125, 65) falls in row 3 (65 / 20) and column 6 (125 / 20); the bench
			// snaps to that cell's corner (120, 60) and frees its old cell.
			Assert.Equal(RawGField.GameCellType.Decoration, cells[3, 6]);
			Assert.Equal(new Vector2(120f, 60f), (Vector2)bench.transform.position);
			// Releasing the press ends the drag on the next frame.
			UICamera.Deliver(bench, "OnPress", false);
			Frames(1);
			Assert.False(bench.GetComponent<SharedData>().dragging);
		}

		[Fact]
		public void OnAGridWithoutRawCellsAnObjectIsStillSnappedToItsCellAndDragged()
		{
			GameObject bench = null;
			Roof(() =>
			{
				Grid(false);
				bench = Bench();
				bench.transform.position = new Vector3(27f, 35f);
			});
			// Even without raw cells the bench snaps down to its cell: 27 → 20 and 35 → 20.
			Assert.Equal(new Vector2(20f, 20f), (Vector2)bench.transform.position);
			Drag(bench, new Vector3(125f, 65f));
			Frames(2);
			Assert.Equal(new Vector2(120f, 60f), (Vector2)bench.transform.position);
		}

		[Fact]
		public void AfterEachFrameTheCameraDrawsTheGridAndTheTintsOfADraggedObject()
		{
			GFieldController grid = null;
			GFieldRenderer overlay = null;
			GameObject bench = null;
			Roof(() =>
			{
				grid = Grid();
				// Drawing the grid and the area is turned on through private fields.
				Set(grid, "_drawGrid", true);
				Set(grid, "_drawArea", true);
				overlay = GameObject.Find("camera").AddComponent<GFieldRenderer>();
				// A null shader is enough, as the test reads the cached vertex lists rather than
				// any drawn pixels.
				overlay.gridMaterial = new Material((Shader)null);
				bench = Bench();
			});
			Assert.Same(grid.gField, FlowTests.Field<GField>(overlay, "_cachedField"));
			// The border's four lines, then 9 inner column lines and 4 inner row lines, in screen points.
			var lines = FlowTests.Field<List<Vector3>>(overlay, "_gridVertex");
			// Each line is stored as two points: 4 border lines plus 10 − 1 column lines and 5 − 1
			// row lines gives 2 × 17 = 34.
			Assert.Equal(2 * (4 + 9 + 4), lines.Count);
			Vector3 leftTop = Camera.main.WorldToScreenPoint(new Vector3(0f, 100f)), rightBottom = Camera.main.WorldToScreenPoint(new Vector3(200f, 0f));
			// The border starts with the top edge and then the right edge, sharing the top right
			// corner.
			Assert.Equal(new[] { leftTop, new Vector3(rightBottom.x, leftTop.y), new Vector3(rightBottom.x, leftTop.y), rightBottom }, lines.Take(4));
			// Points 8 and 9 are the first inner column line, one tenth of the width from the left
			// edge and running from top to bottom.
			Assert.Equal(new[] { leftTop + new Vector3((rightBottom.x - leftTop.x) / 10f, 0f), new Vector3(leftTop.x, rightBottom.y) + new Vector3((rightBottom.x - leftTop.x) / 10f, 0f) }, lines.Skip(8).Take(2));

			Drag(bench, new Vector3(125f, 65f));
			// With the overlay disabled for a frame, the dragged bench's tints stay in the
			// overlay's quad lists instead of being drawn and cleared.
			overlay.enabled = false;
			Frames(1);
			var tints = FlowTests.Field<Dictionary<Color, List<Vector3>>>(overlay, "_quads");
			// Each allowed cell adds a quad of 4 corners to the list for its tint colour.
			Assert.Equal(4 * bench.GetComponent<GFieldItem>().allowedCells.Count, tints[new Color(0, 255, 0, 0.6f)].Count);
			overlay.enabled = true;
			Frames(1);
			// One enabled frame draws the tints and clears them.
			Assert.Empty(tints);
		}

		[Fact]
		public void OnTheStagedPathAGridItemFollowsTheObjectItSitsOn()
		{
			GFieldController grid = null;
			Roof(() => grid = Grid());
			var cells = grid.gField.rawGFieldController.rawGField;
			// A ContextManager must exist before ContextService.instance can start the pot's flow.
			Add<ContextManager>("context");
			GameObject pot = null;
			GFieldItem item = null;
			// With dev off, InitFlow takes the staged path; the finally block turns dev back on
			// whatever the result.
			ContextService.dev = false;
			try
			{
				(pot = new GameObject("pot")).transform.position = new Vector3(20f, 20f);
				var follower = Child<GFieldPositonController>(pot, "grid");
				// updatePosition makes the grid item follow its parent each frame rather than
				// staying where it was placed.
				follower.updatePosition = true;
				item = follower.gFieldItem = Item(follower.gameObject, RawGField.GameCellType.Pot);
				ContextService.instance.InitFlow(pot);
				Assert.Equal(RawGField.GameCellType.Pot, cells[1, 1]);

				pot.transform.position = new Vector3(125f, 65f);
				Frames(2);
			}
			finally
			{
				ContextService.dev = true;
			}
			Assert.Equal(new Vector2(120f, 60f), (Vector2)item.transform.position);
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 1]);
			Assert.Equal(RawGField.GameCellType.Pot, cells[3, 6]);
			// The cell lookup with true returns the raw cell, whose item is the follower's grid
			// item.
			Assert.Same(item, cells[3, 6, true].gFieldItem);
		}

		[Fact]
		public void AShapedObjectLeavesItsClearedCellFreeAndGivesEachOtherCellItsOwnType()
		{
			GFieldController grid = null;
			Roof(() =>
			{
				grid = Grid();
				var item = Item(new GameObject("lamp.post"), RawGField.GameCellType.Decoration);
				item.transform.position = new Vector3(20f, 20f);
				// A 2 × 2 template from cells[1, 1]; the indexer takes row, then column offsets.
				item.templateWidth = item.templateHeight = 2;
				// Clearing [0, 0] leaves cells[1, 1] as Roof.
				item[0, 0] = false;
				// [1, 0] is row 2, column 1, which gets Lamp; the other two cells keep Decoration.
				item[1, 0, true] = RawGField.GameCellType.Lamp;
			});
			var cells = grid.gField.rawGFieldController.rawGField;
			Assert.Equal(RawGField.GameCellType.Roof, cells[1, 1]);
			Assert.Equal(RawGField.GameCellType.Decoration, cells[1, 2]);
			Assert.Equal(RawGField.GameCellType.Lamp, cells[2, 1]);
			Assert.Equal(RawGField.GameCellType.Decoration, cells[2, 2]);
		}

		[Fact]
		public void AnObjectPlacedOnATakenCellFindsTheNearestFreeOneAtFirst()
		{
			GFieldController grid = null;
			GameObject bench = null;
			Roof(() =>
			{
				grid = Grid();
				var crate = Item(new GameObject("crate"), RawGField.GameCellType.Decoration);
				// The crate already holds cells[2, 3] where the bench is placed.
				crate.transform.position = new Vector3(60f, 40f);
				(bench = new GameObject("bench")).transform.position = new Vector3(60f, 40f);
				var item = Item(Child<Transform>(bench, "grid").gameObject, RawGField.GameCellType.Decoration);
				// Without padding only the crate's own cell is taken, so the cell next to it
				// counts as free.
				crate.hasPadding = item.hasPadding = false;
				bench.AddComponent<FirstTimePosition>().gFieldItem = item;
			});
			var cells = grid.gField.rawGFieldController.rawGField;
			// FirstTimePosition moves the bench to the nearest free cell, cells[1, 2] at (40, 20),
			// and leaves the crate in place.
			Frames(40);
			Assert.Equal(new Vector2(40f, 20f), (Vector2)bench.transform.position);
			Assert.Same(bench.GetComponentInChildren<GFieldItem>(), cells[1, 2, true].gFieldItem);
			Assert.Equal(RawGField.GameCellType.Decoration, cells[2, 3]);
		}

		#endregion

		#region Decorations

		private static GameObject Decor(string name, Vector3 position)
		{
			var go = new GameObject(name);
			go.transform.position = position;
			go.AddComponent<MouseDispatcher>();
			var decor = go.AddComponent<Decor>();
			decor.decorType = DecorTypes.FountainSmall;
			decor.prefabName = "decor.fountain.prefab";
			// The likes count is shown as text in the tip.
			decor.likes = 7;
			var model = go.AddComponent<DecorDataModel>();
			model.titleDecor = "Fountain";
			model.titleLikes = "Likes";
			var sprite = Child<tk2dAnimatedSprite>(go, "sprite");
			var frame = new tk2dSpriteAnimationFrame { spriteCollection = sprite.gameObject.AddComponent<tk2dSpriteCollectionData>() };
			frame.spriteCollection.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "f" } };
			sprite.anim = sprite.gameObject.AddComponent<tk2dSpriteAnimation>();
			// A looping clip of two frames at 10 fps, so isPlaying stays true until it is stopped.
			sprite.anim.clips = new[] { new tk2dSpriteAnimationClip { name = "play", fps = 10f, frames = new[] { frame, frame }, wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop } };
			var animation = go.AddComponent<Decor2DAnimationController>();
			animation._loop = true;
			// No composed animations: clicks toggle only the looping sprite.
			animation.composeAnimations = new ComposeAnimation[0];
			return go;
		}

		[Fact]
		public void ADecorationPlaysOnClickAndShowsItsLikes()
		{
			Host.CreatePrefab("gui.tips.decor.prefab", go =>
			{
				var tips = go.AddComponent<DecorTips>();
				tips.labelTitle = Child<UILabel>(go, "title");
				tips.labelLikesTitle = Child<UILabel>(go, "likes.title");
				tips.labelLikesCount = Child<UILabel>(go, "likes");
				tips.spriteArrow = Child<UISprite>(go, "arrow");
			});
			GameObject fountain = null;
			Roof(() => Tip(fountain = Decor("fountain", new Vector3(40f, 60f)), "gui.tips.decor.prefab"));
			var sprite = fountain.GetComponentInChildren<tk2dAnimatedSprite>();
			Assert.False(sprite.isPlaying());
			// The first click starts the animation and the second stops it.
			UICamera.Click(fountain);
			Assert.True(sprite.isPlaying());
			UICamera.Click(fountain);
			Assert.False(sprite.isPlaying());
			Hover(fountain);
			var tip = fountain.GetComponentInChildren<DecorTips>();
			// The tip shows the model's title and likes label, and the decoration's likes as a
			// number.
			Assert.Equal(new[] { "Fountain", "Likes", "7" }, new[] { tip.labelTitle.text, tip.labelLikesTitle.text, tip.labelLikesCount.text });
		}

		#endregion
	}
}
