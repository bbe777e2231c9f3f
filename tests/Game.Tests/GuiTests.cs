using System;
using System.Collections.Generic;
using System.Reflection;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// GUI windows, tips and dialogs: each test builds the window or widget the way the scene holds it,
	/// with its real components and the fields the scene sets, and sends the UI message or makes the
	/// call the game makes.
	/// </summary>
	public class GuiTests : GameTest
	{
		/// <summary>
		/// The service and its profile are shared by all tests, so each test starts from a fresh
		/// profile, no pause, Play mode and no pending first click.
		/// </summary>
		public GuiTests()
		{
			GameService.instance.gameProgress.profile = GameService.instance.gameProgress.CreateProfile("gui");
			GameService.pauseCounter = 0;
			GameService.instance.mode = GameModes.Play;
			GameService.instance.waitingFirstClick = false;
		}

		#region Helpers

		private static Transform Node(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.transform;
		}

		/// <summary>A component on an inactive object: registered by hand, it runs no Awake, Start or Update.</summary>
		private static T Idle<T>(string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go.AddComponent<T>();
		}

		private static UIPanel Panel(PanelType type, List<PanelByType> list)
		{
			UIPanel panel = Add<UIPanel>(type.ToString());
			// Each panel is also listed by type, in the shape the controller's panelsByType
			// expects.
			list.Add(new PanelByType { type = type, panel = panel });
			return panel;
		}

		private static UIButtonDisabled Button(string name)
		{
			GameObject go = new GameObject(name);
			// The collider is what Disable turns off, so it has to exist.
			go.AddComponent<BoxCollider>();
			UIButtonDisabled button = go.AddComponent<UIButtonDisabled>();
			button.target = go.AddComponent<UISprite>();
			button.normalSprite = name;
			return button;
		}

		#endregion

		#region Windows and panels

		[Fact]
		public void WindowOpensAndClosesByItsMessagesHonouringItsLock()
		{
			GuiWindowManagerGOActive manager = Add<GuiWindowManagerGOActive>("manager");
			manager.targetWindow = new GameObject("window").transform;
			manager.targetWindow.gameObject.SetActive(false);
			List<string> heard = new List<string>();
			manager.onOpen = (opened, shown) => heard.Add("local " + opened + shown);
			GameProgressEventDispatcher.UIOpenHandler global = (type, opened, shown) => heard.Add(type + " " + opened + shown);
			// The dispatcher lives on the shared service, so the global handler is removed in
			// finally; otherwise later tests would still feed this list.
			GameService.instance.gameProgress.eventDispatcher[UITypes.Any] += global;
			try
			{
				Frames(1);
				UICamera.Deliver(manager.gameObject, "OnOpen");
				Assert.True(manager.isOpened && manager.isShown);
				Assert.True(manager.targetWindow.gameObject.activeSelf);
				Assert.Equal(Vector3.one, manager.targetWindow.localScale);
				// The window's own callback runs before the global UITypes.Any handler.
				Assert.Equal(new[] { "local TrueTrue", "Any TrueTrue" }, heard);

				manager.lockedCounter = 1;
				UICamera.Deliver(manager.gameObject, "OnClose");
				// While lockedCounter is above zero the OnClose message is refused.
				Assert.True(manager.isOpened);

				// A direct Close(false) still succeeds with the counter at 1.
				Assert.True(manager.Close(false));
				Assert.False(manager.isOpened || manager.isShown);
				Assert.False(manager.targetWindow.gameObject.activeSelf);
				// A closed window is scaled to GuiWindowManager.__vectorAlmostZero, not to
				// Vector3.zero.
				Assert.Equal(GuiWindowManager.__vectorAlmostZero, manager.targetWindow.localScale);
			}
			finally
			{
				GameService.instance.gameProgress.eventDispatcher[UITypes.Any] -= global;
			}
		}

		[Fact]
		public void PanelWindowShowsItsPanelOnlyWhileOpened()
		{
			GuiWindowManagerPanel manager = Add<GuiWindowManagerPanel>("manager");
			manager.targetWindow = manager.transform;
			manager.targetPanel = Add<UIPanel>("panel");
			Frames(1);
			Assert.False(manager.targetPanel.enabled);

			Assert.False(manager.Show());
			Assert.False(manager.targetPanel.enabled);

			manager.Open();
			Assert.True(manager.targetPanel.enabled);
			manager.Hide();
			Assert.False(manager.targetPanel.enabled);
			Assert.True(manager.isOpened);
		}

		[Fact]
		public void PanelsSwitchAndTheExitDialogKeepsTheGrayBackgroundItFound()
		{
			// The workflow stays inactive so it runs no Awake, Start or Update during the test.
			GameObject workflow = new GameObject("wf");
			workflow.SetActive(false);
			GameService.instance.gameWorkflow = workflow.AddComponent<GameWorkflow>();
			UIPanel main = null, diary = null, exit = null;
			NGUIPanelsController controller = null;
			GuiManager gui = null;
			Host.LoadScene("level", () =>
			{
				gui = Add<GuiManager>("gui");
				gui.grayBackground = new GameObject("gray");
				List<PanelByType> list = new List<PanelByType>();
				main = Panel(PanelType.MAIN, list);
				diary = Panel(PanelType.DIARY, list);
				exit = Panel(PanelType.EXIT, list);
				controller = Add<NGUIPanelsController>("panels");
				Set(controller, "panelsByType", list);
				Set(controller, "startPanel", PanelType.MAIN);
			});
			Frames(1);
			Assert.True(main.enabled && main.gameObject.activeSelf);
			Assert.False(diary.enabled || exit.enabled || diary.gameObject.activeSelf);

			// The exit menu opens over the main panel, leaving it enabled.
			controller.ShowExitMenu();
			Assert.True(exit.enabled && main.enabled);
			Assert.True(gui.exitMenuOpened);
			Assert.True(gui.grayBackground.activeSelf);

			controller.HideExitMenu();
			Assert.False(exit.enabled || gui.exitMenuOpened);
			Assert.False(gui.grayBackground.activeSelf);
			Assert.True(main.enabled);

			controller.ShowPanel(PanelType.DIARY);
			Assert.True(diary.enabled);
			Assert.False(main.enabled);
			// Hiding a switched-to panel does not bring back the panel it replaced.
			controller.HidePanel(PanelType.DIARY);
			Assert.False(diary.enabled || main.enabled);
		}

		#endregion

		#region Diary

		/// <summary>
		/// The names given to Set are the controller's private field names exactly as they are
		/// spelled there.
		/// </summary>
		private NGUIDiaryController _Diary(GuiManager gui, GameObject window)
		{
			NGUIDiaryController controller = window.AddComponent<NGUIDiaryController>();
			Set(controller, "guiManager", gui);
			Set(controller, "levelTitle", Child<UILabel>(window, "title"));
			Set(controller, "timeLabel", Child<UILabel>(window, "time"));
			Set(controller, "clockPanel", Child<UIPanel>(window, "clock"));
			Set(controller, "levelDesription", Child<UILabel>(Node(window, "description").gameObject, "text"));
			Set(controller, "visualTasks", new List<GameObject>());
			foreach (string part in new[] { "clockBlock", "buttonOk", "background", "foreground", "itemsForeground" })
			{
				Set(controller, part, Node(window, part));
			}
			// Empty separator and visual task lists let Init run with nothing to lay out.
			Set(controller, "horizSeparators", new Transform[0]);
			Set(controller, "vertSeparators", new Transform[0]);
			return controller;
		}

		[Fact]
		public void DiaryPausesTheGameWhileOpenAndItsOkResumesIt()
		{
			GuiManager gui = Add<GuiManager>("gui");
			GuiDiaryManager manager = Add<GuiDiaryManager>("diary");
			manager.targetWindow = new GameObject("diary window").transform;
			NGUIDiaryController controller = _Diary(gui, manager.targetWindow.gameObject);
			manager.newQuestNotificationRenderer = Idle<NotificationRenderer>("badge");
			manager.newQuestNotificationRenderer.notification = new GameObject("new quest").transform;
			Frames(1);
			// The diary manager registers itself with the GUI manager during its first frame.
			Assert.Same(manager, gui.guiDiaryManager);

			GuiService.instance.guiManager.OnDiary();
			Assert.Equal(GameModes.Paused, GameService.instance.mode);
			Assert.True(manager.targetWindow.gameObject.activeSelf);
			// Opening the diary hides the new-quest badge.
			Assert.False(manager.newQuestNotificationRenderer.notification.gameObject.activeSelf);

			UICamera.Deliver(controller.gameObject, "OnOkPressed");
			Assert.False(manager.isOpened);
			Assert.False(manager.targetWindow.gameObject.activeSelf);
			Assert.Equal(GameModes.Play, GameService.instance.mode);
		}

		[Fact]
		public void DiaryTitleStaysTheSameOverEveryMainQuest()
		{
			Add<LocalizationManager>("localization");
			GameService.instance.roofManager = Idle<RoofManager>("roof");
			// Init reads the level time from the roof manager and its labels go through
			// localization, so both are set up.
			GameService.instance.roofManager.levelTimeInSeconds = 90;
			NGUIDiaryController controller = _Diary(Add<GuiManager>("gui"), new GameObject("diary window"));
			// levelTitle is private, so it is read by reflection to set a known title and inspect
			// it afterwards.
			UILabel title = (UILabel)typeof(NGUIDiaryController).GetField("levelTitle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
			title.text = "LevelTitle";
			QuestDescriptor descriptor = Add<QuestDescriptor>("quest");
			Set(descriptor, "_data", new QuestDescriptorData { description = "Grow it" });
			descriptor.childQuests = new QuestDescriptor[0];

			controller.Init(new ComposeQuest(1, descriptor, QuestCustomerTypes.Base));
			string first = title.text;
			controller.Init(new ComposeQuest(2, descriptor, QuestCustomerTypes.Base));

			Assert.Equal(first, title.text);
			// Equal first and last indexes mean "LevelTitle" occurs exactly once, so a second Init
			// does not append the title again.
			Assert.Equal(title.text.IndexOf("LevelTitle"), title.text.LastIndexOf("LevelTitle"));
			Assert.Contains("LevelTitle", title.text);
		}

		#endregion

		#region Tips

		private TipsController _TipScene()
		{
			Add<MultiactionController>("multiaction");
			GameObject root = new GameObject("tips root");
			Transform parent = Node(root, "tips");
			Host.CreatePrefab("tip.prefab", p =>
			{
				GOTips tips = p.AddComponent<GOTips>();
				tips.spriteArrow = Child<UISprite>(p, "arrow");
				tips.spriteBackground = Child<UISprite>(p, "background");
				tips.spriteBackground.transform.localScale = new Vector3(200f, 100f, 1f);
			});
			GameObject plant = new GameObject("plant");
			TipsLayoutController layout = plant.AddComponent<TipsLayoutController>();
			layout.baseTipsPositions = new[]
			{
				new TipsPosition(new Vector3(600f, 0f, 0f), new Vector3(-90f, 0f, 0f), TipsSector.RightBottom),
				new TipsPosition(new Vector3(-150f, 0f, 0f), new Vector3(90f, 0f, 0f), TipsSector.LeftBottom),
			};
			TipsController controller = plant.AddComponent<TipsController>();
			controller.prefabName = "tip.prefab";
			controller.parentObject = parent;
			controller.appearEnterTime = 0.5f;
			controller.disappearExitTime = 0.3f;
			Frames(1);
			return controller;
		}

		[Fact]
		public void TipShowsAfterItsDelayAtTheCornerThatFitsAndHidesOnLeave()
		{
			TipsController controller = _TipScene();
			UICamera.Deliver(controller.gameObject, "OnHover", true);
			// The 0.5 s appear delay is not over after 10 frames, so no tip has been created yet.
			Frames(10);
			Assert.Null(controller.cachedTips);

			// Within 20 frames the delay has passed, and of the two layout positions the second is
			// the one expected.
			Frames(10);
			Assert.True(controller.cachedTips.isShown);
			Assert.True(controller.cachedTips.gameObject.activeSelf);
			Assert.Equal(new Vector3(-150f, 0f, 0f), controller.cachedTips.transform.position);
			Assert.Equal(TipsSector.LeftBottom, controller.cachedTips.tipsSector);

			UICamera.Deliver(controller.gameObject, "OnHover", false);
			// The 0.3 s disappear delay is not over after 5 frames, but it is after 15.
			Frames(5);
			Assert.True(controller.cachedTips.isShown);
			Frames(10);
			Assert.False(controller.cachedTips.isShown);
			Assert.False(controller.cachedTips.gameObject.activeSelf);
		}

		[Fact]
		public void TipWithNoLayoutPositionsShowsWhereItIs()
		{
			TipsController controller = _TipScene();
			controller.GetComponent<TipsLayoutController>().baseTipsPositions = new TipsPosition[0];
			UICamera.Deliver(controller.gameObject, "OnHover", true);
			Frames(20);
			Assert.True(controller.cachedTips.isShown);
			// With no layout positions the tip stays where it was created, and nothing throws.
			Assert.Equal(Vector3.zero, controller.cachedTips.transform.position);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void PressHidesAShownTipAndDropsOneStillWaiting()
		{
			TipsController controller = _TipScene();
			UICamera.Deliver(controller.gameObject, "OnHover", true);
			Frames(20);
			Assert.True(controller.cachedTips.isShown);

			UICamera.Deliver(controller.gameObject, "OnPress", true);
			Assert.False(controller.cachedTips.isShown);

			// This part checks that a press during the appear delay cancels the pending tip, so
			// after 30 frames the tip from the first part is still hidden.
			Frames(1);
			UICamera.Deliver(controller.gameObject, "OnHover", true);
			Frames(5);
			UICamera.Deliver(controller.gameObject, "OnPress", true);
			Frames(30);
			Assert.False(controller.cachedTips.isShown);
		}

		[Fact]
		public void FactoryTipComesFromThePoolFilledByItsDefinitionAndGoesBackOnLeave()
		{
			GuiConfigurator configurator = Add<GuiConfigurator>("gui configurator");
			configurator.tipPrefab = Host.CreatePrefab("tips.prefab", p => p.AddComponent<Tips>().title = Child<UILabel>(p, "title"));
			configurator.messageDialogPrefab = Host.CreatePrefab("message.prefab", p => p.AddComponent<WarnMessage>());
			GameObject plant = new GameObject("plant");
			TipsDefinition definition = plant.AddComponent<TipsDefinition>();
			definition.tipsTitle = "Tomato";
			definition.appearMouseEnterTime = 0.2f;
			TipsManager manager = plant.AddComponent<TipsManager>();
			manager.parentObject = new GameObject("tips");
			try
			{
				Frames(1);
				UICamera.Deliver(plant, "OnHover", true);
				Frames(10);
				Tips tips = manager.parentObject.transform.GetChild(0).GetComponent<Tips>();
				Assert.True(tips.gameObject.activeSelf);
				Assert.Equal("Tomato", tips.title.text);
				Assert.Equal(definition.tipsPosition, tips.transform.localPosition);

				UICamera.Deliver(plant, "OnHover", false);
				Frames(1);
				// With no exit delay set, the tip goes back after a single frame.
				Assert.False(tips.gameObject.activeSelf);
			}
			finally
			{
				// guiFactory is shared; resetting it keeps later tests from building from this
				// test's prefabs.
				GuiService.instance.guiFactory.Init(null);
			}
		}

		[Theory]
		[InlineData("AutoScaleTip", TipsSector.BottomLeft, -16f)]
		[InlineData("AutoScaleTip", TipsSector.TopLeft, 0f)]
		[InlineData("AutoScaleNeighbourTip", TipsSector.TopLeft, 16f)]
		[InlineData("AutoScaleToolTip", TipsSector.BottomLeft, 0f)]
		public void TipBackgroundGrowsWithTheLinesOfItsText(string scalerType, TipsSector sector, float moved)
		{
			GameObject tip = new GameObject("tip");
			GOTips tips = tip.AddComponent<GOTips>();
			tips.tipsSector = sector;
			UILabel label = Child<UILabel>(tip, "label");
			label.transform.localScale = new Vector3(16f, 16f, 1f);
			label.lineWidth = 48;
			UISprite field = Child<UISprite>(tip, "field");
			field.transform.localScale = new Vector3(120f, 40f, 1f);
			// The scaler types are looked up by name in the same assembly as GOTips.
			Component scaler = tip.AddComponent(typeof(GOTips).Assembly.GetType(scalerType));
			Set(scaler, "label", label);
			Set(scaler, "field", field);
			Set(scaler, "tips", tips);

			label.text = "one two three";
			Frames(1);
			Assert.Equal(3, label.processedText.Split('\n').Length);
			// Three lines at a line height of 16 grow the single-line height of 40 by two lines:
			// 40 + 2 × 16 = 72.
			Assert.Equal(40f + 2 * 16f, field.transform.localScale.y);
			// The expected shift is half of that 32 of growth, 16, and its sign or absence depends
			// on the scaler type and the sector.
			Assert.Equal(moved, field.transform.localPosition.y);

			label.text = "one";
			Frames(1);
			Assert.Equal(40f, field.transform.localScale.y);
		}

		#endregion

		#region Dialogs

		[Theory]
		[InlineData("OnOk", "ok")]
		[InlineData("OnCancel", "cancel")]
		public void DialogButtonTellsItsHandlerAndClosesTheDialog(string message, string expected)
		{
			DeletePlantDialog dialog = Add<DeletePlantDialog>("dialog");
			GameObject icon = new GameObject("icon");
			icon.transform.parent = dialog.transform;
			string heard = null;
			dialog.onDialogOk = d => heard = "ok";
			dialog.onDialogCancel = d => heard = "cancel";
			Frames(1);

			UICamera.Deliver(dialog.gameObject, message, new GameObject("button"));
			Assert.Equal(expected, heard);
			Frames(1);
			// A destroyed UnityEngine.Object compares equal to null, and Destroy only takes effect
			// at the end of the frame, hence the frame before these checks.
			Assert.True(dialog == null);
			Assert.True(icon == null);
		}

		[Fact]
		public void DontAskCheckboxIsReportedWithTheDialog()
		{
			DeletePlantDialog dialog = Add<DeletePlantDialog>("dialog");
			dialog.cbDontAsk = Child<UICheckbox>(dialog.gameObject, "dont ask");
			bool? dontAsk = null;
			dialog.onDontAsk = d => dontAsk = d.cbDontAsk.isChecked;
			Frames(1);

			dialog.cbDontAsk.isChecked = true;
			UICamera.Deliver(dialog.gameObject, "OnDontAskChanged", dialog.cbDontAsk.gameObject);
			Assert.True(dontAsk);
		}

		[Theory]
		[InlineData(typeof(DeleteCancelDialogDefinition), null, "Delete Object?", "Delete")]
		[InlineData(typeof(MainMenuDialogDefinition), null, "Are you sure?", "Yes")]
		[InlineData(typeof(MainMenuDialogDefinition), "Leave?", "Leave?", "Yes")]
		public void DialogDefinitionFillsItsDefaultsKeepingAGivenText(Type type, string text, string expectedText, string okText)
		{
			// The object starts inactive so that text is set before activation, and activation
			// then fills in the defaults; a null text gets the default, a given one is kept.
			GameObject go = new GameObject("definition");
			go.SetActive(false);
			DialogDefinition definition = (DialogDefinition)go.AddComponent(type);
			definition.text = text;
			go.SetActive(true);

			Assert.Equal(expectedText, definition.text);
			Assert.Equal(DialogType.Ok_Cancel_Dialog, definition.dialogType);
			Assert.Equal(new[] { ButtonTypes.Ok, ButtonTypes.Cancel }, Array.ConvertAll(definition.buttons, b => b.type));
			Assert.Equal(okText, definition.buttons[0].text);
		}

		[Fact]
		public void ExitDialogSwapsItsSpriteAndKeepsItWhenANameIsMissing()
		{
			ExitDialogSpriteSwitcher switcher = Add<ExitDialogSpriteSwitcher>("exit");
			switcher.sprite = Child<UISprite>(switcher.gameObject, "look");
			switcher.baseSpriteName = "base";
			switcher.yesSpriteName = "yes";

			UICamera.Deliver(switcher.gameObject, "ShowYes");
			Assert.Equal("yes", switcher.sprite.spriteName);
			UICamera.Deliver(switcher.gameObject, "ShowNo");
			// No name is set for the "no" look, so the sprite keeps the last one shown.
			Assert.Equal("yes", switcher.sprite.spriteName);
			UICamera.Deliver(switcher.gameObject, "ShowBase");
			Assert.Equal("base", switcher.sprite.spriteName);
		}

		#endregion

		#region Awards, mood, stars, sliders

		[Fact]
		public void AwardsShowEarnedAwardsAndScrollBetweenTheMarkers()
		{
			// Only achievement type 1 is completed, so only the first item shows its award and the
			// second keeps its box.
			GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress.achievements[(AchievementTypes)1].completed = true;
			UIAwardsController awards = Add<UIAwardsController>("awards");
			GameObject camera = new GameObject("ui camera");
			camera.AddComponent<Camera>();
			UIButtonDisabled up = Button("up"), down = Button("down");
			List<AchievementItem> items = new List<AchievementItem>();
			foreach (string name in new[] { "1.award", "2.award" })
			{
				GameObject go = new GameObject(name);
				// The item stays inactive until box and award are set, so it sees them when it
				// activates.
				go.SetActive(false);
				AchievementItem item = go.AddComponent<AchievementItem>();
				item.box = Node(go, "box").gameObject;
				item.award = Node(go, "award").gameObject;
				go.SetActive(true);
				items.Add(item);
			}
			GameObject end = new GameObject("end");
			end.transform.position = new Vector3(0f, -1000f, 0f);
			Set(awards, "time", 0.2f);
			Set(awards, "step", 400f);
			Set(awards, "uiCamera", camera);
			Set(awards, "uiBtnDUp", up);
			Set(awards, "uiBtnDDown", down);
			Set(awards, "shiftButtons", new List<GameObject> { up.gameObject, down.gameObject });
			Set(awards, "panelAwardsTransform", new GameObject("panel").transform);
			Set(awards, "startCameraPosition", new GameObject("start"));
			Set(awards, "endCameraPosition", end);
			awards.achievements = items;
			Frames(1);

			awards.AwardScreenActivated(true);
			Assert.True(items[0].award.activeSelf);
			Assert.False(items[0].box.activeSelf);
			Assert.False(items[1].award.activeSelf);
			Assert.False(up.gameObject.activeSelf);

			// One frame of wheel input, then zero, so exactly one 400-unit step is taken.
			Input.SetAxis("Mouse ScrollWheel", -1f);
			Frames(1);
			Input.SetAxis("Mouse ScrollWheel", 0f);
			Frames(20);
			// The down button moves with the camera because it is one of the shiftButtons.
			Assert.Equal(-400f, camera.transform.position.y, 3);
			Assert.Equal(-400f, down.transform.position.y, 3);
			Assert.True(up.gameObject.activeSelf && down.gameObject.activeSelf);

			UICamera.Deliver(awards.gameObject, "OnUp");
			Frames(20);
			// Back at the start marker the up button hides again.
			Assert.Equal(0f, camera.transform.position.y, 3);
			Assert.False(up.gameObject.activeSelf);
		}

		[Fact]
		public void FastScrollingDownStopsAtTheEndMarker()
		{
			UIAwardsController awards = Add<UIAwardsController>("awards");
			GameObject camera = new GameObject("ui camera");
			camera.AddComponent<Camera>();
			GameObject end = new GameObject("end");
			end.transform.position = new Vector3(0f, -500f, 0f);
			object[] fields = { "time", 0.2f, "step", 400f, "uiCamera", camera, "uiBtnDUp", Button("up"), "uiBtnDDown", Button("down"),
				"shiftButtons", new List<GameObject>(), "panelAwardsTransform", new GameObject("panel").transform,
				"startCameraPosition", new GameObject("start"), "endCameraPosition", end };
			for (int i = 0; i < fields.Length; i += 2)
				Set(awards, (string)fields[i], fields[i + 1]);
			awards.achievements = new List<AchievementItem>();
			Frames(1);

			// Two steps of 400 would reach -800, but the camera stops at the end marker at -500.
			UICamera.Deliver(awards.gameObject, "OnDown");
			Frames(3);
			UICamera.Deliver(awards.gameObject, "OnDown");
			Frames(20);

			Assert.Equal(-500f, camera.transform.position.y, 3);
		}

		[Fact]
		public void HeroMoodStepsFromItsLastingMoodAndFallsBackToIt()
		{
			EmotionController emotion = Add<EmotionController>("hero");
			UISprite sprite = Child<UISprite>(emotion.gameObject, "face");
			Set(emotion, "target", sprite);
			Set(emotion, "emotionSprite", new[] { "sad", "normal", "happy", "very happy" });
			Set(emotion, "startEmotion", EmotionType.NORMAL);
			Set(emotion, "emotionSwitchTime", 1f);
			Frames(1);
			Assert.Equal("normal", sprite.spriteName);

			emotion.OnProgressTask();
			Assert.Equal("happy", sprite.spriteName);
			// Two star losses lower the lasting mood while the temporary happy face stays up for
			// emotionSwitchTime.
			emotion.OnSecondStarDown();
			emotion.OnSecondStarDown();
			Assert.Equal("happy", sprite.spriteName);
			// After the switch time the face falls back to the lasting mood, now sad.
			Frames(40);
			Assert.Equal("sad", sprite.spriteName);

			// A completed task shows happy only for the switch time, then returns to sad.
			emotion.OnCompleteTask();
			Assert.Equal("happy", sprite.spriteName);
			Frames(40);
			Assert.Equal("sad", sprite.spriteName);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void StarsSliderShowsCrystalsAgainstTheLevelMaximum()
		{
			QuestManager quests = Idle<QuestManager>("quests");
			quests.levelMaxStars = 10;
			GameService.instance.questManager = quests;
			GameService.instance.gameProgress.profile.profileProgress.progressData.crystals = 4;
			StarsCounterController counter = Add<StarsCounterController>("stars");
			counter.slider = Child<UISlider>(counter.gameObject, "slider");
			Frames(2);
			// 4 crystals against a level maximum of 10 fill the slider to 0.4, and 10 fill it
			// completely.
			Assert.Equal(0.4f, counter.slider.sliderValue, 4);

			GameService.instance.gameProgress.profile.profileProgress.progressData.crystals = 10;
			Frames(1);
			Assert.Equal(1f, counter.slider.sliderValue, 4);
		}

		[Fact]
		public void CapacitySlidersShareTheCountAndFillInOrder()
		{
			SliderCapacityController capacity = Add<SliderCapacityController>("capacity");
			capacity.sliders = new SliderData[4];
			for (int i = 0; i < 4; i++)
			{
				UISlider slider = Child<UISlider>(capacity.gameObject, "slider" + i);
				capacity.sliders[i] = new SliderData { slider = slider, background = Node(slider.gameObject, "back") };
			}

			Assert.True(capacity.Init(12));
			// The 35, 35, 14 widths are 7 per unit for 12 units split 5, 5 and 2 across the first
			// three sliders, and the fourth slider is left unused.
			Assert.Equal(new[] { 35f, 35f, 14f }, Array.ConvertAll(capacity.sliders, s => s.background.localScale.x)[..3]);
			Assert.False(capacity.sliders[3].slider.gameObject.activeSelf);

			// 7 units fill the first slider's 5 (1), then 2 of the second's 5 (0.4), and leave the
			// third empty.
			capacity.SetValue(7);
			Assert.Equal(new[] { 1f, 0.4f, 0f }, Array.ConvertAll(capacity.sliders, s => s.slider.sliderValue)[..3]);
		}

		#endregion

		#region Mode switcher, icons, input, cursor, widgets

		[Fact]
		public void ModeSwitcherShowsAndHidesItsObjectsPerMode()
		{
			Host.CreatePrefab("hud.prefab", p =>
			{
				GameObject menu = Node(p, "pause menu").gameObject;
				p.AddComponent<GameModeController>().descriptors = new[]
				{
					new SwitcherDecriptor { gameModes = new List<GameModes> { GameModes.Paused }, targetObjects = new[] { menu } },
					new SwitcherDecriptor { gameModes = new List<GameModes> { GameModes.Play }, targetObjects = new[] { menu }, activate = false },
				};
			});
			GameObject hud = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("hud.prefab"));
			GameObject shown = hud.transform.Find("pause menu").gameObject;
			Frames(1);

			// The mode setter switches the objects at once, with no frame in between; the same
			// menu is shown for Paused and hidden for Play.
			GameService.instance.mode = GameModes.Paused;
			Assert.True(shown.activeSelf);
			GameService.instance.mode = GameModes.Play;
			Assert.False(shown.activeSelf);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void CurrencyCodeInALabelBecomesSpacesAndAnIcon()
		{
			SpecialSymbols symbols = Add<SpecialSymbols>("symbols");
			symbols.symbols = new List<SpecialSymbol> { new SpecialSymbol { code = symbols.GetSpecialCode(CurrencyTypes.Crystals), spriteName = "crystal" } };
			UILabel label = Add<UILabel>("label");
			label.text = string.Format("Buy for {0}{1}?", 5, symbols.GetSpecialCode(CurrencyTypes.Crystals));

			symbols.Process(label);
			// The currency code is replaced by five spaces, and an "icon" child sprite is drawn in
			// that gap.
			Assert.Equal("Buy for 5     ?", label.text);
			Transform icon = label.transform.FindChild("icon");
			Assert.Equal("crystal", icon.GetComponent<UISprite>().spriteName);
		}

		[Theory]
		[InlineData(-1, 0)]
		[InlineData(-2, 1)]
		[InlineData(-3, -1)]
		public void MouseDispatcherReportsLeftAndRightButtonsOnly(int touchID, int button)
		{
			MouseDispatcher mouse = Add<MouseDispatcher>("mouse");
			List<string> heard = new List<string>();
			mouse.onPress = (down, index) => heard.Add("press " + down + index);
			mouse.onClick = index => heard.Add("click " + index);
			Frames(1);

			UICamera.Click(mouse.gameObject, touchID);
			if (button < 0)
			{
				// Only the click is reported, with index -touchID - 1, so -3 gives 2 and raises no
				// press events.
				Assert.Equal(new[] { "click " + (-touchID - 1) }, heard);
			}
			else
			{
				Assert.Equal(new[] { "press True" + button, "press False" + button, "click " + button }, heard);
			}
		}

		[Fact]
		public void CursorSpriteReplacesThePointerAndFollowsIt()
		{
			Host.CreatePrefab("cursor.prefab", p => p.AddComponent<tk2dSprite>());
			Camera camera = Add<Camera>("camera");
			// The tag makes this camera the scene's main camera.
			camera.tag = "MainCamera";
			camera.orthographic = true;
			CursorManager cursor = Add<CursorManager>("cursor");
			Frames(1);

			cursor.SetCursor(CursorTypes.Rotate);
			Assert.False(Screen.showCursor);
			Assert.True(cursor.spriteCursor.renderer.enabled);
			Input.mousePosition = new Vector3(Screen.width, Screen.height / 2f, 0f);
			UICamera.Deliver(cursor.gameObject, "OnHover", true);
			Frames(1);
			Assert.Equal(camera.ScreenToWorldPoint(UICamera.lastTouchPosition).x, cursor.spriteCursor.transform.localPosition.x, 3);
			// The cursor sprite follows the pointer in x but always sits at z -2000.
			Assert.Equal(-2000f, cursor.spriteCursor.transform.localPosition.z);

			cursor.SetCursor(CursorTypes.Default);
			Assert.True(Screen.showCursor);
			Assert.False(cursor.spriteCursor.renderer.enabled);
		}

		[Fact]
		public void SwitcherShowsOneItemAndReplaysWhatChangedWhileDisabled()
		{
			UITimeIconSwitcher switcher = Idle<UITimeIconSwitcher>("switcher");
			GameObject[] boxes = new GameObject[5];
			for (int i = 0; i < boxes.Length; i++)
			{
				boxes[i] = new GameObject("box" + i);
			}
			switcher.goTimeBox = boxes[0];
			switcher.goBasketIconBox = boxes[1];
			switcher.goCanIconBox = boxes[2];
			switcher.goHoeIconBox = boxes[3];
			switcher.goSoilIconBox = boxes[4];
			switcher.gameObject.SetActive(true);
			Assert.All(boxes, b => Assert.False(b.activeSelf));

			switcher.ActivateCanIconBox();
			Assert.Equal(new[] { false, false, true, false, false }, Array.ConvertAll(boxes, b => b.activeSelf));

			switcher.gameObject.SetActive(false);
			// While the switcher is inactive the boxes do not change; the last request is applied
			// when it is enabled again.
			switcher.ActivateTimeBox();
			Assert.True(boxes[2].activeSelf);
			switcher.gameObject.SetActive(true);
			Assert.Equal(new[] { true, false, false, false, false }, Array.ConvertAll(boxes, b => b.activeSelf));
		}

		[Fact]
		public void AnchorPlacesItselfOnStartAndResizeKeepingItsChildrensHeight()
		{
			Camera camera = Add<Camera>("ui camera");
			camera.orthographic = true;
			camera.orthographicSize = 384f;
			GameObject go = new GameObject("anchor");
			Transform child = Node(go, "child");
			child.localPosition = new Vector3(5f, -20f, 0f);
			// The anchor type is looked up by name in the same assembly as GOTips.
			Component anchor = go.AddComponent(typeof(GOTips).Assembly.GetType("MyUIAnchor"));
			Set(anchor, "uiCamera", camera);
			Set(anchor, "side", UIAnchor.Side.Top);
			Frames(1);
			Assert.Equal(384f, go.transform.position.y);
			// The anchor moves to the top edge of the 384-high orthographic view but offsets its
			// children so they keep their world height.
			Assert.Equal(-20f, child.position.y);
			Assert.Equal(5f, child.localPosition.x);

			// The anchor does not reposition every frame, only at start and when the resolution
			// changes.
			go.transform.position = Vector3.zero;
			Frames(1);
			Assert.Equal(0f, go.transform.position.y);
			Screen.SetResolution(800, 600, false, 0);
			Frames(1);
			Assert.Equal(384f, go.transform.position.y);
		}

		[Fact]
		public void DisabledButtonIgnoresHoverAndSelectionUntilEnabled()
		{
			UIButtonDisabled button = Button("normal");
			button.hoverSprite = "hover";
			button.disabledSprite = "disabled";
			button.selectedSprite = "selected";

			// Disable shows the disabled sprite and turns off the collider; hover and selection
			// change nothing until Enable.
			button.Disable();
			UICamera.Deliver(button.gameObject, "OnHover", true);
			button.Select(true);
			Assert.Equal("disabled", button.target.spriteName);
			Assert.False(button.GetComponent<BoxCollider>().enabled);

			button.Enable();
			UICamera.Deliver(button.gameObject, "OnHover", true);
			Assert.Equal("hover", button.target.spriteName);
			button.Select(true);
			Assert.Equal("selected", button.target.spriteName);
		}

		#endregion
	}
}
