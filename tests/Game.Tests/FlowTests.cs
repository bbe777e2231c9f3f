/*
 * Covers start-up, the main menu, the map, roof loading, the in-game and pause menus, the end of a
 * level and exiting, with scenes and prefabs built in code through Host and state shared on
 * GameService. Open resets the shared GameWorkflowModel and profile, registers the config prefab
 * and opens the first scene; Level plays a level on top of it, and most tests start from one of
 * the two. Tests act through workflow calls, UICamera clicks and delivered messages, Press for
 * keys and Frames to let time pass. Builders hold objects inactive, set private fields through Set
 * and activate them last, so Awake sees the wiring.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Start-up and game flow: the first scene as the start opens it (Program.OpenFirstScene: the kept
	/// "workflow" with the roofs, each level scene holding "roof" with RoofManager), the config prefab
	/// holding what the game keeps across loads, then the calls and UI messages the player's clicks make.
	/// </summary>
	public class FlowTests : GameTest
	{
		#region Helpers

		/// <summary>
		/// The workflow model lives on GameService across tests, which is why Open resets its
		/// fields before each run.
		/// </summary>
		private static GameWorkflowModel Model
		{
			get { return GameService.instance.gameWorkflowModel; }
		}

		private static ProfileProgress Progress
		{
			get { return GameService.instance.gameProgress.profile.profileProgress; }
		}

		/// <summary>
		/// A new profile and the first scene, opened as at the start of a run; starting runs the splash
		/// and config steps, else the main-menu scene shows its menu as on a later visit.
		/// </summary>
		internal static GameWorkflow Open(bool starting = false)
		{
			// Each test inherits the model from the one before, so the roofs, the starting flag,
			// the config flag and the current roof and level are reset here.
			GameWorkflowModel model = Model;
			model.roofs.Clear();
			model.startingGame = starting;
			// Cleared so the config prefab is instantiated again on this run; the first start-up
			// test checks that exactly one clone exists.
			model._configConstructed = false;
			model.currentRoofType = RoofTypes.American_1;
			model.currentLevelType = LevelTypes.Level_1;
			// A fresh profile named Flow; the save tests delete Flow.profile in the profiles
			// folder and then look for it.
			GameService.instance.gameProgress.profile = GameService.instance.gameProgress.CreateProfile("Flow");
			// Objects of earlier tests went without OnDestroy, so their position handlers are dropped here.
			GameService.instance.gameProgress.eventDispatcher.onPositionSaver = null;
			GameService.instance.gameProgress.eventDispatcher.onPositionSaverUpgrade = null;
			GameService.instance.mode = GameModes.None;
			// The profiles folder is created so that saving a profile has a folder to write to.
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "profiles"));
			// DontDestroyOnLoad keeps the config object across scene loads; its EffectManager gets
			// an empty effects array.
			Host.CreatePrefab("1.config.prefab", go =>
			{
				go.AddComponent<DontDestroyOnLoad>();
				go.AddComponent<SoundManager>();
				go.AddComponent<EffectManager>().effects = new EffectDescriptor[0];
			});
			// Two frames let the first scene's objects start before the test acts.
			GameWorkflow workflow = Program.OpenFirstScene();
			Frames(2);
			return workflow;
		}

		/// <summary>
		/// Opens the first scene and plays a level of the first roof to its end of loading; build, when given,
		/// makes the level's scene.
		/// </summary>
		internal static GameWorkflow Level(LevelTypes level, Action build = null)
		{
			// build is registered before Play so that it runs when the level's scene loads; the
			// five frames after Play let the load finish before the caller asserts anything.
			GameWorkflow workflow = Open();
			if (build != null)
				Host.RegisterScene(Program.LevelScene(level), build);
			workflow.Play(RoofTypes.American_1, level);
			Frames(5);
			return workflow;
		}

		/// <summary>
		/// A level scene that also holds the GUI with the roof the saved objects go back onto.
		/// </summary>
		private static void RoofSceneWithGui(LevelTypes level)
		{
			// decor.prefab is the prefab name the saved positions refer to, so the saved decor can
			// be made again from it.
			Host.CreatePrefab("decor.prefab");
			Host.RegisterScene(Program.LevelScene(level), () =>
			{
				new GameObject("roof").AddComponent<RoofManager>();
				GuiDispatcher dispatcher = Add<GuiDispatcher>("gui");
				dispatcher.gameObject.AddComponent<GuiManager>();
				// Restored objects are parented under roof.objects, which SavedDecor reads.
				dispatcher.roof = new GameObject("roof.objects");
			});
		}

		private static Vector3 SavedDecor()
		{
			// Position of the first restored object; the tests that use this save one decor item,
			// so the first child is that item.
			return GameObject.Find("roof.objects").transform.GetChild(0).position;
		}

		private static GameObject Root(string name)
		{
			// Finds a root object by name, skipping children with the same name. It returns null
			// when none exists, so it also serves to check that a prefab was not instantiated.
			return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(go => go.name == name && go.transform.parent == null);
		}

		/// <summary>
		/// A component on an inactive object, so that its Awake waits until the scene's fields are set.
		/// </summary>
		internal static T Held<T>(string name, Transform parent = null) where T : Component
		{
			// The parent is set while the object is inactive; AddComponent on an inactive object
			// defers Awake until the object is active in its hierarchy.
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null)
				go.transform.parent = parent;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// A map button: its background sprite, collider, disabled-look button and mouse dispatcher.
		/// </summary>
		private static T Clickable<T>(string name) where T : Component
		{
			// The background child's name, sprite.background, is what the card test looks up to
			// check the pushed sprite.
			GameObject go = new GameObject(name);
			UISprite background = new GameObject("sprite.background").AddComponent<UISprite>();
			background.transform.parent = go.transform;
			go.AddComponent<BoxCollider>();
			UIButtonDisabled button = go.AddComponent<UIButtonDisabled>();
			button.target = background;
			go.AddComponent<MouseDispatcher>();
			T item = go.AddComponent<T>();
			// buttonDisabled is a private field, set by reflection.
			Set(item, "buttonDisabled", button);
			return item;
		}

		/// <summary>
		/// The map scene: the cards window opened and shown at start with the cards of three levels, and the
		/// buttons of three roofs.
		/// </summary>
		internal static void MapScene()
		{
			// The builder runs when Map loads the map scene.
			Host.RegisterScene(Program.MAP_SCENE, () =>
			{
				GuiMapLevelCardsManager window = Add<GuiMapLevelCardsManager>("cards");
				window.targetWindow = window.transform;
				// Opened and shown at start, so the cards appear without an Open call.
				window.initOpened = window.initShown = true;
				MapLevelCardsController levels = window.gameObject.AddComponent<MapLevelCardsController>();
				levels.guiMapLevelCardsManager = window;
				levels.tutorialArrow = new GameObject("arrow").transform;
				// The arrow starts at zero scale. The map test expects it at full scale once the
				// map opens, and almost zero after a card click.
				levels.tutorialArrow.localScale = Vector3.zero;
				levels.roofName = Add<UILabel>("roof.name");
				levels.levelCards = new List<MapLevelCard>();
				for (int i = 1; i <= 3; i++)
				{
					MapLevelCard card = Clickable<MapLevelCard>("card." + i);
					card.levelCardsController = levels;
					// Card i takes level (LevelTypes)i; clicking card 2 is expected to load
					// Level_2's scene.
					card.levelUid = (LevelTypes)i;
					card.labelTitle = Add<UILabel>("title");
					card.spriteStatus = Add<UISprite>("status");
					card.statusDescriptor = new StatusSpriteDescriptor();
					levels.levelCards.Add(card);
				}
				MapRoofsController controller = Add<MapRoofsController>("roofs");
				controller.levelCardsController = levels;
				controller.roofs = new List<MapRoof>();
				foreach (RoofTypes uid in new[] { RoofTypes.American_1, RoofTypes.American_2, RoofTypes.American_3 })
				{
					MapRoof roof = Clickable<MapRoof>("roof." + uid);
					roof.roofsController = controller;
					roof.roofUid = uid;
					roof.labelStatistic = Add<UILabel>("statistic");
					roof.spriteStatus = Add<UISprite>("status");
					roof.spriteStar = Add<UISprite>("star");
					roof.statusDescriptor = new RoofStatusSpriteDescriptor();
					controller.roofs.Add(roof);
				}
			});
		}

		/// <summary>
		/// The main menu as its prefab holds it: the menu controller with its panels, the panel hider,
		/// the exit dialog beside the menu camera, and the first-start screen with its name input.
		/// </summary>
		internal static UIMainMenuController MainMenu()
		{
			// Held inactive and activated last, so every field its Awake reads is set first.
			UIMainMenuController menu = Held<UIMainMenuController>("menu");
			Transform ui = menu.transform;
			// Each panel is a child of the menu and is stored in the private field of the same
			// name.
			foreach (string panel in new[] { "uiBackgroundBlackout", "uiOptionsPanel", "uiProfilesPanel", "uiFirstStart" })
			{
				GameObject go = new GameObject(panel);
				go.transform.parent = ui;
				Set(menu, panel, go);
			}
			Set(menu, "uiLabelFirstStartName", Add<UILabel>("name"));
			Set(menu, "uiLabelNickname", Add<UILabel>("nickname"));
			new GameObject("0.camera.mainmenu").transform.parent = ui;
			UIPanel exit = Add<UIPanel>("exit");
			exit.transform.parent = ui;
			Set(menu, "uiPanelExitDialog", exit);
			Transform camera = new GameObject("camera").transform;
			camera.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "left", length = 1 }, "left");
			Set(menu, "uiCamera", camera);
			// UIMainMenuPanelHider is looked up by name in UIMainMenuController's assembly and
			// added by Type; its bottom panel is the one the credits test finds moved.
			Component hider = new GameObject("hider").AddComponent(typeof(UIMainMenuController).Assembly.GetType("UIMainMenuPanelHider"));
			Set(hider, "bottomPanel", new GameObject("bottom").transform);
			Set(hider, "playButton", Add<UISprite>("play"));
			Set(hider, "playButtonText", Add<UILabel>("play.text"));
			Set(menu, "panelHider", hider);

			// Parented under uiFirstStart, so it is shown and hidden with that panel.
			UIFirstStartController first = Held<UIFirstStartController>("first", Field<GameObject>(menu, "uiFirstStart").transform);
			Set(first, "uiInput", Add<UIInput>("input"));
			// The first-start controller reads the same label the menu holds, the one the
			// first-start test types into.
			Set(first, "uiLabel", Field<UILabel>(menu, "uiLabelFirstStartName"));
			UIInputNameValidator validator = Add<UIInputNameValidator>("validator");
			validator.nameValidationTip = new GameObject("tip");
			// The validation tip starts hidden; the first-start test expects it to show after a
			// rejected name.
			validator.nameValidationTip.SetActive(false);
			validator.nameValidationTipLabel = Add<UILabel>("tip.label");
			validator.validationMessages = new[] { "", "short", "long", "symbols" };
			Set(first, "uiNameValidator", validator);
			Set(first, "uiMainMenuController", menu);
			// Both controllers wake only when the menu is activated below, since the first-start
			// controller sits inside the menu's still inactive hierarchy.
			first.gameObject.SetActive(true);
			menu.gameObject.SetActive(true);
			return menu;
		}

		/// <summary>
		/// Reads a non-public instance field by name; a wrong name makes GetField return null and
		/// the call throw NullReferenceException.
		/// </summary>
		internal static T Field<T>(object target, string field)
		{
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// The in-game menu: its menu, options and awards windows under the GUI manager, and its controller.
		/// </summary>
		private static GameMenuController GameMenu(out GuiManager gui)
		{
			// The menu, options and awards windows, in that order, each targeting its own
			// transform.
			gui = Add<GuiManager>("gui");
			GuiWindowManager[] windows = new GuiWindowManager[3];
			for (int i = 0; i < 3; i++)
			{
				windows[i] = Add<GuiWindowManager>("window." + i);
				windows[i].targetWindow = windows[i].transform;
			}
			gui.guiMenuManager = windows[0];
			gui.guiMenuOptionsManager = windows[1];
			gui.guiMenuAwardsManager = windows[2];
			return Add<GameMenuController>("menu");
		}

		/// <summary>
		/// The awards screen: the UI camera it scrolls, its up button, its panel and start marker, no award items.
		/// </summary>
		private static UIAwardsController Awards(GameObject camera)
		{
			// The caller passes the camera object, so the in-game options test can hand the same
			// object to the menu as its uiCamera and follow its position.
			UIAwardsController awards = Add<UIAwardsController>("awards");
			camera.AddComponent<Camera>();
			GameObject up = new GameObject("up");
			up.AddComponent<BoxCollider>();
			UIButtonDisabled button = up.AddComponent<UIButtonDisabled>();
			button.target = Add<UISprite>("up.sprite");
			Set(awards, "uiCamera", camera);
			Set(awards, "uiBtnDUp", button);
			Set(awards, "shiftButtons", new List<GameObject>());
			Set(awards, "panelAwardsTransform", new GameObject("panel.awards").transform);
			Set(awards, "startCameraPosition", new GameObject("start"));
			awards.achievements = new List<AchievementItem>();
			return awards;
		}

		/// <summary>
		/// The level's panels controller (main, options and pause panels) and its options window.
		/// </summary>
		private static Dictionary<PanelType, UIPanel> Panels(PanelType start, out UISlider music, out NGUIOptionsController options)
		{
			// The panels controller is held until its start panel and panel list are set; the
			// options controller is likewise held until its sliders, checkbox and panels object
			// are set.
			Add<WindowScript>("window");
			NGUIPanelsController panels = Held<NGUIPanelsController>("panels");
			// One panel per type, named after the type; the dictionary is returned so tests can
			// check which panel is enabled.
			Dictionary<PanelType, UIPanel> shown = new[] { PanelType.MAIN, PanelType.OPTIONS, PanelType.PAUSE_MENU }.ToDictionary(t => t, t => Add<UIPanel>(t.ToString()));
			Set(panels, "startPanel", start);
			Set(panels, "panelsByType", shown.Select(p => new PanelByType { type = p.Key, panel = p.Value }).ToList());
			panels.gameObject.SetActive(true);
			options = Held<NGUIOptionsController>("options.controller");
			music = Add<UISlider>("music");
			// Field names and values alternate, so the loop sets them in pairs; controller gets
			// the panels' GameObject, not the component.
			object[] fields = { "uiSliderMusic", music, "uiSliderSound", Add<UISlider>("sound"), "uiCbFullScreen", Add<UICheckbox>("full"), "controller", panels.gameObject };
			for (int i = 0; i < fields.Length; i += 2)
				Set(options, (string)fields[i], fields[i + 1]);
			options.gameObject.SetActive(true);
			return shown;
		}

		/// <summary>
		/// Holds the key for one frame and releases it for one, so scripts reading Input in Update
		/// see a single press.
		/// </summary>
		internal static void Press(KeyCode key)
		{
			Input.SetKey(key, true);
			Frames(1);
			Input.SetKey(key, false);
			Frames(1);
		}

		#endregion

		#region Start-up

		[Fact]
		public void FirstWorkflowRegistersAndTheConfigIsMadeOnce()
		{
			// A second GameWorkflow is added after the first. After a frame the service still
			// holds the first, the config prefab has one clone and, since the run is not starting,
			// the main menu prefab is up.
			GameWorkflow workflow = Open();
			Add<GameWorkflow>("workflow.copy");
			Frames(1);

			Assert.Same(workflow, GameService.instance.gameWorkflow);
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>(), go => go.name == "1.config.prefab(Clone)");
			Assert.NotNull(Root("ui.mainmenu.prefab(Clone)"));
		}

		[Fact]
		public void SplashShowsTheProducerThenTheStudioLogoAndAClickSkips()
		{
			// The two logos are written to a splash folder under the current directory and told
			// apart by the width of the texture shown; the folder is deleted in finally.
			string folder = Path.Combine(Directory.GetCurrentDirectory(), "splash");
			Directory.CreateDirectory(folder);
			byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 1, 0, 0, 0, 2 };
			File.WriteAllBytes(Path.Combine(folder, "logo_1.png"), png);
			png[19] = 3;
			File.WriteAllBytes(Path.Combine(folder, "logo_2.png"), png);
			try
			{
				// The splash prefab carries a half-second fade clip and a renderer whose material
				// shows the logos.
				Host.CreatePrefab("ui.splash.prefab1", go =>
				{
					Splash splash = go.AddComponent<Splash>();
					splash.animationSplash = go.AddComponent<Animation>();
					splash.animationSplash.clip = new AnimationClip { name = "fade", length = 0.5f };
					splash.splashPlane = go.AddComponent<Renderer>();
				});
				Open(true);
				Splash shown = UnityEngine.Object.FindObjectOfType(typeof(Splash)) as Splash;

				// After 30 frames the first logo is still up and no main menu exists. A click
				// brings the second logo within 25 frames, and 120 more end the splash.
				Frames(30);
				Assert.True(shown.alive);
				Assert.Equal(1, shown.splashPlane.material.mainTexture.width);
				Assert.Null(Root("ui.mainmenu.prefab(Clone)"));

				UICamera.Click(shown.gameObject);
				Frames(25);
				Assert.Equal(3, shown.splashPlane.material.mainTexture.width);

				Frames(120);
				Assert.False(shown.alive);
				// Either the main menu or the first-profile screen is accepted after the splash.
				Assert.True(Root("ui.mainmenu.prefab(Clone)") != null || Root("ui.init.profile.prefab(Clone)") != null);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void FirstStartCreatesTheTypedProfileOnReturn()
		{
			Open();
			UIMainMenuController menu = MainMenu();
			Add<HotkeysManager>("hotkeys");
			UILabel name = Field<UILabel>(menu, "uiLabelFirstStartName");
			Field<GameObject>(menu, "uiFirstStart").SetActiveRecursively(true);
			Frames(1);

			// A name with a symbol is rejected: the profile stays Flow and the validation tip is
			// shown.
			name.text = "a#b";
			Press(KeyCode.Return);
			Assert.Equal("Flow", GameService.instance.gameProgress.profile.descriptor.name);
			Assert.True(UnityEngine.Object.FindObjectOfType<UIInputNameValidator>().nameValidationTip.activeSelf);

			string file = Path.Combine(Application.persistentDataPath, "profiles", "Anna.profile");
			// Deleted first, so that its existence afterwards shows the new profile was saved.
			File.Delete(file);
			// The trailing bar is not kept: the profile name, the nickname label and the file name
			// all come out as the letters before it, and the first-start panel closes.
			name.text = "Anna|";
			Press(KeyCode.Return);

			Assert.True(File.Exists(file));
			Assert.Equal("Anna", GameService.instance.gameProgress.profile.descriptor.name);
			Assert.Equal("Anna", Field<UILabel>(menu, "uiLabelNickname").text);
			Assert.False(Field<GameObject>(menu, "uiFirstStart").activeSelf);
		}

		[Fact]
		public void CreditsHideTheMenuPanelThenTurnTheCamera()
		{
			Open();
			UIMainMenuController menu = MainMenu();
			// The menu's uiCamera transform, whose Animation holds the left clip added by
			// MainMenu.
			Animation camera = Field<Transform>(menu, "uiCamera").animation;

			// OnCreditsTapped first hides the menu panel. After 15 frames the camera has not
			// moved; after 35 its left clip is playing and the bottom panel sits at (-5000, -400,
			// 0).
			UICamera.Deliver(menu.gameObject, "OnCreditsTapped");
			Frames(15);
			Assert.False(camera.isPlaying);
			Frames(20);

			Assert.True(camera["left"].enabled);
			Assert.Equal(new Vector3(-5000, -400, 0), GameObject.Find("bottom").transform.localPosition);
		}

		[Fact]
		public void AwardsHideTheMenuPanelThenLowerTheCameraAndScrollASecondLater()
		{
			Open();
			UIMainMenuController menu = MainMenu();
			Animation camera = Field<Transform>(menu, "uiCamera").animation;
			camera.AddClip(new AnimationClip { name = "down", length = 1 }, "down");
			UIAwardsController awards = Awards(new GameObject("awards.camera"));
			Frames(1);

			// Awards opened from the main menu leave isHUD false. The camera is still idle after
			// 25 frames, and by 35 the down clip plays and award navigation is active.
			UICamera.Deliver(menu.gameObject, "OnAwardsTapped");
			Assert.False(awards.isHUD);
			Frames(25);
			Assert.False(camera.isPlaying);
			Assert.False(Field<bool>(awards, "isAwardMenuNavigationActive"));
			Frames(10);

			Assert.True(camera["down"].enabled);
			Assert.True(Field<bool>(awards, "isAwardMenuNavigationActive"));
		}

		[Fact]
		public void TheFirstProfileMadeOnTheInitScreenLeavesOneMainMenu()
		{
			// Without config.dat the starting run shows the first-profile screen, with the main
			// menu prefab beside it.
			File.Delete(Path.Combine(Application.persistentDataPath, "config.dat"));
			Host.CreatePrefab("ui.init.profile.prefab", go => go.AddComponent<FirstProfileCreateButton>().input = go.AddComponent<UIInput>());
			Open(true);
			GameObject init = Root("ui.init.profile.prefab(Clone)");
			Assert.NotNull(Root("ui.mainmenu.prefab(Clone)"));

			init.GetComponent<UIInput>().text = "Kim";
			// Clicking the screen makes a profile with the typed name and removes the screen,
			// leaving exactly one main menu; the new profile's file is deleted at the end.
			UICamera.Click(init);
			Frames(1);

			Assert.Equal("Kim", GameService.instance.gameProgress.profile.descriptor.name);
			Assert.Null(Root("ui.init.profile.prefab(Clone)"));
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>(), go => go.name == "ui.mainmenu.prefab(Clone)");
			File.Delete(Path.Combine(Application.persistentDataPath, "profiles", "Kim.profile"));
		}

		[Fact]
		public void MenuPersonWalksItsTargetsToAndFro()
		{
			MovementController movement = Held<MovementController>("person");
			MainmenuPersonController person = movement.gameObject.AddComponent<MainmenuPersonController>();
			// Three targets, at x = 0, 1 and 2.
			person._targets = Enumerable.Range(0, 3).Select(i => new GameObject("target").transform).ToList();
			for (int i = 0; i < 3; i++)
				person._targets[i].position = new Vector3(i, 0, 0);
			List<float> walked = new List<float>();
			// Each target change is recorded by its x.
			movement.onTargetChanged += target => walked.Add(target.x);
			movement.gameObject.SetActive(true);
			Frames(5);

			// Five arrivals after the first target give the order 0, 1, 2, 2, 1, 0: the walk turns
			// at the last target, which is set again, then goes back.
			for (int i = 0; i < 5; i++)
			{
				movement.OnArrived();
				Frames(5);
			}

			Assert.Equal(new float[] { 0, 1, 2, 2, 1, 0 }, walked);
		}

		#endregion

		#region Roofs

		[Fact]
		public void MapUnlocksTheFirstLevelAndLoadsTheMapScene()
		{
			// A fresh profile keeps the first level locked until Map, which unlocks it and loads
			// the map scene without changing the mode.
			GameWorkflow workflow = Open();
			Assert.True(Progress[RoofTypes.American_1, LevelTypes.Level_1].locked);
			Progress[RoofTypes.American_1].progressData.positionSaver.Add(Vector3.one, PositionSaverTypes.Decor, false, "decor.prefab", DecorTypes.None);

			workflow.Map();
			Frames(3);

			Assert.Equal(Program.MAP_SCENE, Application.loadedLevelName);
			Assert.False(Progress[RoofTypes.American_1, LevelTypes.Level_1].locked);
			Assert.Equal(GameModes.None, GameService.instance.mode);
		}

		[Fact]
		public void MapRoofsPickTheirCardsAndACardPlaysItsLevel()
		{
			GameWorkflow workflow = Open();
			MapScene();
			workflow.Map();
			// Thirty frames let the map scene build its cards and roofs.
			Frames(30);
			MapLevelCardsController levels = UnityEngine.Object.FindObjectOfType<MapLevelCardsController>();
			MapLevelCard second = levels.levelCards[1];
			MapRoof[] roofs = UnityEngine.Object.FindObjectOfType<MapRoofsController>().roofs.ToArray();

			Assert.EndsWith(" 2", second.labelTitle.text);
			Assert.Equal("smallFlag", levels.levelCards[0].spriteStatus.spriteName);
			Assert.Equal("smallZamok", second.spriteStatus.spriteName);
			Assert.Equal("0/30", roofs[0].labelStatistic.text);
			Assert.Equal("bigZamok", roofs[1].spriteStatus.spriteName);
			Assert.Equal(Vector3.one, levels.tutorialArrow.localScale);
			Assert.False(GameService.instance.gameProgress.profile.showTutorialArrow);
			Assert.Equal(Vector3.one, levels.transform.localScale);

			// Each roof click first shrinks the cards; 30 frames later they are back at full size
			// with that roof's name and its levels' models. The third roof is clicked before
			// returning to the first.
			foreach (RoofTypes uid in new[] { RoofTypes.American_3, RoofTypes.American_1 })
			{
				UICamera.Click(roofs.First(r => r.roofUid == uid).gameObject);
				Frames(2);
				Assert.True(levels.transform.localScale.x < 1);
				Frames(30);
				Assert.Equal(uid.ToString(), levels.roofName.text);
				Assert.Same(Progress[uid, LevelTypes.Level_2], second.model);
				Assert.Equal(Vector3.one, levels.transform.localScale);
			}
			// A card click hides the arrow and swaps the background to its pushed sprite at once,
			// then loads the card's level five frames later.
			UICamera.Click(second.gameObject);
			Assert.Equal(GuiWindowManager.__vectorAlmostZero, levels.tutorialArrow.localScale);
			Assert.Equal("cardGreen_push", second.transform.FindChild("sprite.background").GetComponent<UISprite>().spriteName);
			Frames(5);
			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
		}

		[Fact]
		public void LoadingARoofStartsTheLevelRestoresPositionsAndWaitsForTheBrief()
		{
			GameWorkflow workflow = Open();
			RoofSceneWithGui(LevelTypes.Level_2);
			// One saved decor at (4, 5, 0), to be placed back under roof.objects when the level
			// loads.
			Progress[RoofTypes.American_1].progressData.positionSaver.Add(new Vector3(4, 5, 0), PositionSaverTypes.Decor, false, "decor.prefab", DecorTypes.None);
			// While the brief plays, the workflow stays in LevelLoading; clearing the flag lets it
			// reach None within two frames.
			workflow.isBriefPlaying = true;

			workflow.Play(RoofTypes.American_1, LevelTypes.Level_2);
			Assert.Equal(GameModes.LevelLoading, GameService.instance.mode);
			Frames(5);

			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
			Assert.True(Progress[RoofTypes.American_1, LevelTypes.Level_2].started);
			Assert.Equal(LevelTypes.Level_2, Progress.roofProgress.levelUid);
			// The next roof points at the following level of the same roof.
			Assert.Equal(LevelTypes.Level_3, Model.nextRoof.levelType);
			RoofManager roofManager = GameService.instance.roofManager;
			Assert.Equal("roof", roofManager.name);
			// The roof manager gets exactly two children, the quest prefabs named here.
			Assert.Equal(new[] { "AchievementQuest(Clone)", "CommonTutorialQuests(Clone)" }, roofManager.transform.Cast<Transform>().Select(t => t.name));
			Assert.True(Progress.roofProgress.progressData.positionSaver.loaded);
			Assert.Equal(new Vector3(4, 5, 0), SavedDecor());
			Assert.Equal(GameModes.LevelLoading, GameService.instance.mode);

			workflow.isBriefPlaying = false;
			Frames(2);
			Assert.Equal(GameModes.None, GameService.instance.mode);
		}

		[Fact]
		public void PreviousRoofClosesTheStatisticsAndLoadsTheLevelBefore()
		{
			GameWorkflow workflow = Level(LevelTypes.Level_2);
			// The statistics window is opened so the test can see OnPreviousRoof close it before
			// the load.
			GuiStatisticLevelManager statistic = Add<GuiStatisticLevelManager>("statistic");
			statistic.targetWindow = statistic.transform;
			Add<GuiManager>("gui").guiStatisticLevelManager = statistic;
			Frames(1);
			statistic.Open(false);

			workflow.OnPreviousRoof();
			Assert.False(statistic.isOpened);
			Frames(3);

			Assert.Equal(Program.LevelScene(LevelTypes.Level_1), Application.loadedLevelName);
		}

		[Fact]
		public void InGameMenuOpensAndItsMapButtonLeavesForTheMap()
		{
			Level(LevelTypes.Level_1);
			GuiManager gui;
			GameMenuController menu = GameMenu(out gui);
			Frames(1);
			// Options are opened first, so OnMenu can be seen closing them while it opens the
			// menu.
			gui.guiMenuOptionsManager.Open(false);

			UICamera.Deliver(menu.gameObject, "OnMenu");
			Assert.True(gui.guiMenuManager.isOpened);
			Assert.False(gui.guiMenuOptionsManager.isOpened);

			// OnMap closes the game menu at once, and the map scene loads within three frames.
			UICamera.Deliver(menu.gameObject, "OnMap");
			Assert.False(gui.gameMenuOpened);
			Frames(3);
			Assert.Equal(Program.MAP_SCENE, Application.loadedLevelName);
		}

		[Fact]
		public void InGameOptionsShowTheVolumesAndAwardsHoldTheStatisticsWaitUntilBack()
		{
			GameWorkflow workflow = Level(LevelTypes.Level_1);
			GuiManager gui;
			GameMenuController menu = GameMenu(out gui);
			UISlider music;
			NGUIOptionsController options;
			UIPanel panel = Panels(PanelType.NONE, out music, out options)[PanelType.OPTIONS];
			// The options window is expected to show this volume on its music slider when opened.
			GameService.instance.gameProgress.profile.options.audioOptions.musicVolume = 0.3f;
			GameObject camera = new GameObject("ui.camera");
			UIAwardsController awards = Awards(camera);
			// The awards controller and the game menu share this camera object, so its position
			// shows both moves.
			Set(menu, "uiCamera", camera);
			menu.roofAwards = Add<UIPanel>("roof.awards").gameObject;
			Frames(1);

			UICamera.Deliver(menu.gameObject, "OnOptions");
			Assert.True(gui.guiMenuOptionsManager.isOpened && !gui.guiMenuManager.isOpened);
			Assert.True(panel.enabled);
			Assert.Equal(0.3f, music.sliderValue);
			UICamera.Deliver(options.gameObject, "OnCancelPressed");
			Assert.True(gui.guiMenuManager.isOpened && !gui.guiMenuOptionsManager.isOpened);
			Assert.False(panel.enabled);

			UICamera.Deliver(menu.gameObject, "OnAwards");
			Assert.True(menu.roofAwards.GetComponent<UIPanel>().enabled);
			// OnAwards shows the roof awards, lowers the camera to y -778 and turns off waiting
			// for statistics; OnBack puts the camera back at (0, 0, -2000) and turns waiting on
			// again.
			Assert.Equal(-778f, camera.transform.position.y);
			Assert.False(workflow.enableWaitStatistic);
			UICamera.Deliver(awards.gameObject, "OnBack");
			Assert.Equal(new Vector3(0, 0, -2000), camera.transform.position);
			Assert.True(workflow.enableWaitStatistic);
		}

		[Fact]
		public void MapPlayButtonPlaysTheCurrentLevel()
		{
			GameWorkflow workflow = Level(LevelTypes.Level_2);
			workflow.Map();
			Frames(3);
			MapManager map = Add<MapManager>("map");

			UICamera.Deliver(map.gameObject, "OnPlay");
			Frames(3);

			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
		}

		[Theory]
		[InlineData("OnReplay", "1.roof.2.level")]
		[InlineData("OnLevelMap", Program.MAP_SCENE)]
		[InlineData("OnMenu", Program.MAIN_MENU_SCENE)]
		public void PauseMenuButtonsLeaveTheLevel(string message, string scene)
		{
			// Each message leaves the level: replay reloads the level's scene, and the map and
			// menu buttons load their own scenes; the menu's scene also makes the main menu
			// prefab.
			Level(LevelTypes.Level_2);
			GameObject roof = Root("roof");
			Add<GuiManager>("gui");
			NGUIPauseMenuController pause = Add<NGUIPauseMenuController>("pause");

			UICamera.Deliver(pause.gameObject, message);
			Frames(3);

			// Unity's == treats a destroyed object as null, so this checks that the old roof went
			// with the scene.
			Assert.True(roof == null);
			Assert.Equal(scene, Application.loadedLevelName);
			if (scene == Program.MAIN_MENU_SCENE)
				Assert.NotNull(Root("ui.mainmenu.prefab(Clone)"));
		}

		[Theory]
		[InlineData("OnContinue", PanelType.MAIN)]
		[InlineData("OnSettings", PanelType.OPTIONS)]
		public void PauseMenuContinueAndSettingsShowTheirPanelInsteadOfThePause(string message, PanelType shown)
		{
			Level(LevelTypes.Level_1);
			UISlider music;
			NGUIOptionsController options;
			Dictionary<PanelType, UIPanel> panels = Panels(PanelType.PAUSE_MENU, out music, out options);
			NGUIPauseMenuController pause = Held<NGUIPauseMenuController>("pause");
			// The pause controller is wired to the panels controller that Panels just activated,
			// reached through its Instance.
			Set(pause, "controller", NGUIPanelsController.Instance);
			pause.gameObject.SetActive(true);
			GameService.instance.gameProgress.profile.options.audioOptions.musicVolume = 0.7f;
			Frames(1);
			// With PAUSE_MENU as the start panel, the pause panel is the one enabled after a
			// frame.
			Assert.True(panels[PanelType.PAUSE_MENU].enabled);

			UICamera.Deliver(pause.gameObject, message);

			// Exactly one panel is enabled afterwards, the one for the message; the settings panel
			// also shows the 0.7 volume.
			Assert.Equal(new[] { shown }, panels.Where(p => p.Value.enabled).Select(p => p.Key));
			if (shown == PanelType.OPTIONS)
				Assert.Equal(0.7f, music.sliderValue);
		}

		/// <summary>
		/// R2RController.Play has no caller (Roof.r2rPrefabName is read by nothing), so it is played here
		/// as a roof change would: the centre roof leaves, the right one comes in, with its own clip.
		/// </summary>
		[Fact]
		public void RoofTransitionRampsItsThreeClipsUpToTheBaseSpeedAndDown()
		{
			R2RController r2r = Add<R2RController>("r2r");
			r2r.settings = new R2RSettings();
			r2r.centerRoof = new GameObject("center").transform;
			r2r.rightRoof = new GameObject("right").transform;
			// The two roof clips sit on a child named roof under each roof, and the third on the
			// controller itself.
			Transform[] owners = { Child<Transform>(r2r.centerRoof.gameObject, "roof"), Child<Transform>(r2r.rightRoof.gameObject, "roof"), r2r.transform };
			string[] clips = { "center-left", "right-center", "r2r.right" };
			AnimationState[] states = new AnimationState[3];
			for (int i = 0; i < 3; i++)
			{
				Animation animation = owners[i].gameObject.AddComponent<Animation>();
				animation.AddClip(new AnimationClip { name = clips[i], length = 10 }, clips[i]);
				states[i] = animation[clips[i]];
			}

			r2r.Play(R2RDirectionTypes.Right);
			List<float> speeds = new List<float>();
			// On every frame all three states are enabled and share one speed, which is recorded
			// for 90 frames.
			for (int i = 0; i < 90; i++)
			{
				Assert.All(states, state => Assert.True(state.enabled && state.speed == states[0].speed));
				speeds.Add(states[0].speed);
				Frames(1);
			}

			// The ramp starts at speed 1, peaks between 3 and 3.1, and settles between 1 and 1.5,
			// unchanged over the last ten frames.
			Assert.Equal(1f, speeds[0]);
			Assert.InRange(speeds.Max(), 3f, 3.1f);
			// The slow-down ends at the end speed or once the base time of clip time has run, here first.
			Assert.InRange(speeds.Last(), 1f, 1.5f);
			Assert.Equal(speeds.Last(), speeds[speeds.Count - 10]);
		}

		[Fact]
		public void ReplayBringsBackTheSavedPositions()
		{
			GameWorkflow workflow = Open();
			RoofSceneWithGui(LevelTypes.Level_2);
			// Saved decor at (1, 1, 1), expected back after the first play and again after a
			// replay.
			Progress[RoofTypes.American_1].progressData.positionSaver.Add(Vector3.one, PositionSaverTypes.Decor, false, "decor.prefab", DecorTypes.None);
			workflow.Play(RoofTypes.American_1, LevelTypes.Level_2);
			Frames(5);
			Assert.Equal(Vector3.one, SavedDecor());

			workflow.OnReplayRoof();
			Frames(5);

			Assert.Equal(Vector3.one, SavedDecor());
		}

		#endregion

		#region End of level

		[Fact]
		public void CompletedLevelUnlocksTheNextAndAFailedOneKeepsNoStars()
		{
			GameWorkflow workflow = Level(LevelTypes.Level_1);
			Assert.True(Progress[RoofTypes.American_1, LevelTypes.Level_2].locked);

			// Completing marks the level completed and unlocks the next one.
			workflow.LevelCompleted(true);
			Assert.True(Progress[RoofTypes.American_1, LevelTypes.Level_1].completed);
			Assert.False(Progress[RoofTypes.American_1, LevelTypes.Level_2].locked);

			// After a failed end, lastLevelStars drops to 0 while the rounded stars keep 2.
			Progress.roofProgress.levelProgress.progressData.stars = 2;
			workflow.LevelCompleted(false);
			Assert.Equal(0, Progress.roofProgress.levelProgress.progressData.lastLevelStars);
			Assert.Equal(2, Progress.roofProgress.levelProgress.progressData.starsRoundInt);
		}

		[Fact]
		public void BonusPaysEachPlantTypesFruitOnce()
		{
			GameWorkflow workflow = Level(LevelTypes.Level_1);
			// No countdown, so only LevelCompleted ends the level.
			GameService.instance.roofManager.levelTimeInSeconds = -1;
			PriceManager prices = Held<PriceManager>("shop");
			prices.productsToSell = new[]
			{
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Tomato, price = 5 },
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Carrot, price = 7 }
			};
			ShopManager shop = prices.gameObject.AddComponent<ShopManager>();
			shop.priceManager = prices;
			ShopService.instance.shopManager = shop;
			ProfileData money = Held<ProfileData>("money");
			GameService.instance.moneyProfileData = money;
			LevelStatisticManager statistic = Progress.roofProgress.levelProgress.statistic;
			foreach (FruitTypes fruit in new[] { FruitTypes.Tomato, FruitTypes.Carrot })
			{
				Plant plant = Held<Plant>("plant");
				plant.fruit = fruit;
				// Each plant has _maxRipe 3 and _ripeCounter 1. The expected gain counts two fruit
				// per plant at its fruit's price, each type paid once: 2 × 5 + 2 × 7 = 24.
				plant._maxRipe = 3;
				plant._ripeCounter = 1;
				StatisticItem<Plant> item = new StatisticItem<Plant> { type = fruit };
				item.components.Add(plant);
				statistic.plants.Add(item);
			}
			// Money is read before completion, so only the bonus is measured.
			float before = Progress.roofProgress.levelProgress.progressData.money;

			workflow.LevelCompleted(true);
			Frames(10);

			Assert.Equal(before + 2 * 5 + 2 * 7, Progress.roofProgress.levelProgress.progressData.money);
		}

		[Fact]
		public void StatisticsOkSavesTheProfileResetsTheStatisticsAndGoesToTheNextRoof()
		{
			Level(LevelTypes.Level_1);
			LevelProgress level = Progress.roofProgress.levelProgress;
			// A plant entry is added so the reset can be seen emptying the list.
			level.statistic.plants.Add(new StatisticItem<Plant> { type = FruitTypes.Tomato });
			StatisticManager profileStatistic = Progress.statisticManager;
			Add<GuiManager>("gui");
			NGUIStatisticLevelController statistic = Held<NGUIStatisticLevelController>("statistic");
			bool fired = false;
			NGUIStatisticLevelController.OnOkPressedEvent += () => fired = true;
			string file = Path.Combine(Application.persistentDataPath, "profiles", "Flow.profile");
			File.Delete(file);

			// OK fires the static event, saves the profile and empties the level statistics. It
			// also replaces the profile's statistic manager, and the old manager's handlers are
			// removed.
			UICamera.Deliver(statistic.gameObject, "OnOkPressed", statistic.gameObject);
			Assert.True(fired);
			Assert.True(File.Exists(file));
			Assert.Empty(level.statistic.plants);
			Assert.NotSame(profileStatistic, Progress.statisticManager);
			Assert.False(profileStatistic._handlersWereAdded);
			// After ten frames the level scene is still loaded; the next roof's Level_2 follows
			// within 15 more, and the mode returns to None.
			Frames(10);
			Assert.Equal(Program.LevelScene(LevelTypes.Level_1), Application.loadedLevelName);

			Frames(15);
			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
			Assert.Equal(GameModes.None, GameService.instance.mode);
		}

		#endregion

		#region Exit

		[Fact]
		public void EscapeOpensTheExitDialogAndQuittingAsksFirst()
		{
			Open();
			UIMainMenuController menu = MainMenu();
			GameObject dialog = Field<UIPanel>(menu, "uiPanelExitDialog").gameObject;
			Add<HotkeysManager>("hotkeys");
			NGUIExitDialogController buttons = Held<NGUIExitDialogController>("exit.buttons");
			Set(buttons, "uiMainMenuController", menu);
			buttons.gameObject.SetActive(true);

			// Escape shows the exit dialog with the background blackout, and cancel hides it.
			Press(KeyCode.Escape);
			Assert.True(dialog.activeSelf);
			Assert.True(Field<GameObject>(menu, "uiBackgroundBlackout").activeSelf);
			UICamera.Deliver(buttons.gameObject, "OnCancelPressed");
			Assert.False(dialog.activeSelf);

			// The quit is held back at first and reopens the dialog; only OK requests the quit,
			// after saving the profile.
			Application.Quit();
			Assert.False(Host.quitRequested);
			Assert.True(dialog.activeSelf);

			string file = Path.Combine(Application.persistentDataPath, "profiles", "Flow.profile");
			File.Delete(file);
			UICamera.Deliver(buttons.gameObject, "OnOkPressed");
			Assert.True(Host.quitRequested);
			Assert.True(File.Exists(file));
		}

		[Fact]
		public void OnTheMapEscapeShowsItsExitDialogAgainAfterACancel()
		{
			GameWorkflow workflow = Open();
			workflow.Map();
			Frames(3);
			Add<HotkeysManager>("hotkeys");
			NGUIMapExitDialogController map = Held<NGUIMapExitDialogController>("map.exit");
			UIPanel panel = Add<UIPanel>("map.exit.panel");
			Set(map, "panel", panel);
			map.gameObject.SetActive(true);
			NGUIExitDialogController buttons = Add<NGUIExitDialogController>("exit.buttons");
			Frames(1);
			Assert.False(panel.enabled);

			// Run twice, so the second Escape shows that a cancel leaves the dialog able to open
			// again.
			for (int i = 0; i < 2; i++)
			{
				Press(KeyCode.Escape);
				Assert.True(panel.enabled && panel.gameObject.activeSelf);
				UICamera.Deliver(buttons.gameObject, "OnMapCancelPressed");
				Assert.False(panel.enabled || panel.gameObject.activeSelf);
			}
		}

		[Fact]
		public void QuittingOpensTheLinkFromUrlTxt()
		{
			// url.txt in the data folder holds the address opened on quit; the file is removed in
			// finally.
			File.WriteAllText(Path.Combine(Application.dataPath, "url.txt"), "http://example.org/more");
			try
			{
				Add<Spammer>("spammer");
				SpammerOKButton button = Add<SpammerOKButton>("spammer.ok");
				Frames(1);

				// A click on the OK button requests the quit and opens the address read from the
				// file.
				UICamera.Click(button.gameObject);

				Assert.True(Host.quitRequested);
				Assert.Equal("http://example.org/more", Application.lastOpenedURL);
			}
			finally
			{
				File.Delete(Path.Combine(Application.dataPath, "url.txt"));
			}
		}

		#endregion

		#region Older scene switching and staged start-up

		[Fact]
		public void LocationClickLoadsItsSceneAndTheCurrentOneResumesPlay()
		{
			Location[] locations = new Location[2];
			// location.0 is loaded at once with a controller, two locations and a Roof-tagged
			// object; location.1 is registered empty.
			Host.LoadScene("location.0", () =>
			{
				LocationsController controller = Add<LocationsController>("locations");
				controller.locations = locations;
				for (int i = 0; i < 2; i++)
				{
					locations[i] = Add<Location>("location." + i);
					locations[i].sceneName = "location." + i;
					locations[i].locationController = controller;
				}
				new GameObject("roof").tag = "Roof";
			});
			Host.RegisterScene("location.1");
			GameService.instance.mode = GameModes.None;

			// Clicking the unlocked current location resumes play without a load.
			locations[0].isLocked = false;
			locations[0].SendMessage("OnMouseUpAsButton");
			Assert.Equal(GameModes.Play, GameService.instance.mode);

			// A locked location loads nothing; once unlocked, the same click loads its scene
			// within two frames.
			locations[1].SendMessage("OnMouseUpAsButton");
			Frames(1);
			Assert.Equal("location.0", Application.loadedLevelName);
			locations[1].isLocked = false;
			locations[1].SendMessage("OnMouseUpAsButton");
			Frames(2);
			Assert.Equal("location.1", Application.loadedLevelName);
		}

		[Fact]
		public void ContextManagerRunsTheRegisteredStages()
		{
			// A new ContextManager registers itself with ContextService.
			ContextManager context = Add<ContextManager>("context");
			SoundManager sound = Held<SoundManager>("sound");
			Assert.Same(context, ContextService.instance.contextManager);

			// InitContext registers the sound manager with the context, and Init runs the
			// registered stages, which put it on GameService and create its audio sources.
			sound.InitContext();
			context.Init();

			Assert.Same(sound, GameService.instance.soundManager);
			Assert.NotNull(sound.audioSources.srcActions);
		}

		[Fact]
		public void AnObjectMadeDuringPlayGoesThroughTheStagesInOrderOnTheStagedPath()
		{
			ContextManager context = Add<ContextManager>("context");
			// dev false takes the staged path; it is set back to true in finally, since
			// ContextService is shared.
			ContextService.dev = false;
			try
			{
				SoundManager sound = Add<SoundManager>("sound");
				Assert.NotSame(sound, GameService.instance.soundManager);

				// InitFlow runs the stages on the object at once: it registers the sound manager,
				// sets the game music to loop and leaves no links on the context.
				ContextService.instance.InitFlow(sound.gameObject);

				Assert.Same(sound, GameService.instance.soundManager);
				Assert.True(sound.audioSources.srcGameMusic.loop);
				Assert.Empty(context.links);
			}
			finally
			{
				ContextService.dev = true;
			}
		}

		#endregion
	}
}
