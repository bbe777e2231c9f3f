/*
 * Drives the cheat hot keys, the overlay and the dev tools through the engine stub: each test
 * builds objects in code, presses keys with Input.SetKey around Frames calls, and then checks the
 * game's state. Press and Cheats are the shared helpers. Cheats switches the global
 * GameService.enableCheats and adds a fresh controller. The constructor-time field and Dispose put
 * that flag back, so one test's setting does not leak into the next. Several tests end by
 * asserting that Host.exceptions is empty, so an exception logged during any frame fails them.
 */
using System;
using System.IO;
using System.Xml;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Cheats and dev tools: the hot keys, the overlay, building a scene from XML, the level layout,
	/// the strings and action-sounds exports, path finding and the small dev scripts.
	/// </summary>
	public class CheatsTests : GameTest
	{
		/// <summary>
		/// Captured when the test object is built, before any test body changes the static flag.
		/// </summary>
		private readonly bool _cheats = GameService.enableCheats;

		public override void Dispose()
		{
			GameService.enableCheats = _cheats;
			base.Dispose();
		}

		/// <summary>
		/// The modifiers go down before the key, so the key's frame sees them all held together.
		/// The second Frames(1) runs with every key up, so consecutive Press calls each produce a
		/// new key-down rather than a continued hold.
		/// </summary>
		private static void Press(KeyCode key, params KeyCode[] held)
		{
			foreach (KeyCode k in held)
				Input.SetKey(k, true);
			Input.SetKey(key, true);
			Frames(1);
			Input.SetKey(key, false);
			foreach (KeyCode k in held)
				Input.SetKey(k, false);
			Frames(1);
		}

		/// <summary>
		/// The money and crystals profile data are cleared first, and the GUIText is added before
		/// the controller, so the controller finds its text. The single frame lets the new
		/// controller get Start before the caller presses anything.
		/// </summary>
		private static CheatsController Cheats(bool enabled)
		{
			GameService.enableCheats = enabled;
			GameService.instance.moneyProfileData = null;
			GameService.instance.crystalsProfileData = null;
			GameObject go = new GameObject("cheats");
			go.AddComponent<GUIText>();
			CheatsController cheats = go.AddComponent<CheatsController>();
			Frames(1);
			return cheats;
		}

		/// <summary>
		/// Creates game_settings/strings under the current directory even when the file asked for
		/// is elsewhere, so both the strings export and the other settings files have their folder.
		/// </summary>
		private static string GameSettings(string file)
		{
			Directory.CreateDirectory(Path.Combine(Directory.GetCurrentDirectory(), "game_settings", "strings"));
			return Path.Combine(Directory.GetCurrentDirectory(), "game_settings", file);
		}

		#region Cheats

		[Fact]
		public void CheatKeysChangeMoneyTimeStarsCrystalsAndPause()
		{
			ProfileProgress progress = ProfilesTests.Fresh().profileProgress;
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			LevelProgressData level = progress.roofProgress.levelProgress.progressData;
			GameService.instance.mode = GameModes.Play;
			CheatsController cheats = Cheats(true);

			Press(KeyCode.M);
			Press(KeyCode.I);
			Press(KeyCode.L);
			Press(KeyCode.T);
			Assert.Equal(100, level.money);
			Assert.Equal(100, progress.progressData.crystals);
			Assert.Equal(100, level.stars);
			Assert.Equal(2f, Time.timeScale);

			// With Control held, money and crystals drop to 0 and timeScale goes back to 1. Stars
			// stay at 100, so Control+L does not clear them.
			Press(KeyCode.M, KeyCode.LeftControl);
			Press(KeyCode.I, KeyCode.RightControl);
			Press(KeyCode.L, KeyCode.LeftControl);
			Press(KeyCode.T, KeyCode.LeftControl);
			Assert.Equal(0, level.money);
			Assert.Equal(0, progress.progressData.crystals);
			Assert.Equal(100, level.stars);
			Assert.Equal(1f, Time.timeScale);

			Press(KeyCode.Pause);
			Assert.Equal(GameModes.Paused, GameService.instance.mode);
			Press(KeyCode.Pause);
			Assert.Equal(GameModes.Play, GameService.instance.mode);

			// Holding left Control while pressing right Control switches cheats off, as the
			// overlay's "cheats(LC+RC): False" shows. The following M then leaves money at 0.
			Input.SetKey(KeyCode.LeftControl, true);
			Press(KeyCode.RightControl);
			Input.SetKey(KeyCode.LeftControl, false);
			Press(KeyCode.M);
			Assert.Equal(0, level.money);
			Assert.Contains("cheats(LC+RC): False", cheats.GetComponent<GUIText>().text);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void CheatsOffTurnTheControllerAndItsObjectOff()
		{
			ProfileProgress progress = ProfilesTests.Fresh().profileProgress;
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			CheatsController cheats = Cheats(false);

			// With enableCheats false the controller deactivates its own object, so the M press
			// reaches nothing and money stays 0.
			Press(KeyCode.M);

			Assert.False(cheats.gameObject.activeSelf);
			Assert.Equal(0, progress.roofProgress.levelProgress.progressData.money);
		}

		[Fact]
		public void OverlayShowsFramesPerSecondTimeScaleAndMeshCounts()
		{
			ProfilesTests.Fresh();
			GameObject mesh = new GameObject("mesh");
			// Four vertices and six indices make two triangles, which the overlay reports as
			// "verts: 4" and "tris: 2".
			mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4], triangles = new[] { 0, 1, 2, 0, 2, 3 } };
			CheatsController cheats = Cheats(true);
			GameObject counter = new GameObject("fps");
			counter.AddComponent<GUIText>();
			counter.AddComponent<FPSCounter>();

			// 31 frames of 1/60 s make the FPS counter show "60 fps". The overlay's rate only has
			// to be a two-digit number without a leading zero.
			Frames(31, 1f / 60f);

			string overlay = cheats.GetComponent<GUIText>().text;
			Assert.Matches(@"^fps: [1-9]\d", overlay);
			Assert.Contains("timeScale(T): 1", overlay);
			Assert.Contains("verts: 4", overlay);
			Assert.Contains("tris: 2", overlay);
			Assert.Equal("60 fps", counter.GetComponent<GUIText>().text);
		}

		[Fact]
		public void HeldLevelKeysLoadTheLevelOnceAndShiftNAndShiftPGoToTheNextAndPreviousRoof()
		{
			GameWorkflow workflow = Program.OpenFirstScene();
			Frames(30);
			ProfilesTests.Fresh().profileProgress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			Cheats(true);
			int loads = 0;
			// The counter survives level loads (see LevelLoadCounter), so loads counts every
			// OnLevelWasLoaded.
			Add<LevelLoadCounter>("counter").onLoad = () => loads++;

			Input.SetKey(KeyCode.LeftControl, true);
			Input.SetKey(KeyCode.F2, true);
			// Control+F2 is held for ten frames, yet the Level_2 scene is loaded only once.
			Frames(10);

			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
			Assert.Equal(1, loads);
			Input.SetKey(KeyCode.LeftControl, false);
			Input.SetKey(KeyCode.F2, false);

			// Cheats(true) is called again before each key combination so a controller is present
			// after the previous load.
			Cheats(true);
			Press(KeyCode.N, KeyCode.LeftShift);
			Frames(30);
			Assert.Equal(Program.LevelScene(LevelTypes.Level_3), Application.loadedLevelName);
			Assert.True(workflow != null);

			// Shift+P closes the level's statistics window and goes back a roof.
			new GameObject("gui").AddComponent<GuiManager>().guiStatisticLevelManager = Add<GuiStatisticLevelManager>("gui.statistic");
			Cheats(true);
			Press(KeyCode.P, KeyCode.LeftShift);
			Frames(30);
			Assert.Equal(Program.LevelScene(LevelTypes.Level_2), Application.loadedLevelName);
		}

		[Fact]
		public void AltP6CompletesTheLastStartedTriggerQuest()
		{
			ProfilesTests.Fresh();
			GameService.instance.mode = GameModes.Play;
			GameService.instance.Reset();
			QuestDescriptorData data = QuestsTests.Data(QuestTypes.Trigger);
			data.gameEventType = GameEventTypes.FullCan;
			// Builds one trigger quest of type FullCan on a customer with uid 1. After five
			// frames, quest 0 must be Started.
			QuestManager manager = QuestsTests.Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questSettings = new[] { QuestsTests.Settings(QuestsTests.Descriptor(go, data)) };
			});
			Frames(5);
			BaseQuest quest = manager.GetQuest(0);
			Assert.Equal(QuestStates.Started, quest.state);
			Cheats(true);

			// Alt+6 alone does not complete the quest; it completes only when P is held as well.
			Press(KeyCode.Alpha6, KeyCode.LeftAlt);
			Assert.False(quest.completed);
			Press(KeyCode.Alpha6, KeyCode.LeftAlt, KeyCode.P);
			Assert.True(quest.completed);
			Assert.Empty(Host.exceptions);
		}

		/// <summary>
		/// The hero (TaskController with FieldMovable) walks right past a pot on a 10 x 10 field of 20-unit
		/// cells; Shift+Y turns his detour round field items on.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ShiftYMakesTheHeroWalkAroundAPotAndNRefreshesTheField(bool shiftY)
		{
			// A 200-unit field of 10 columns gives 20-unit cells. The pot at (100, 100) takes the
			// cell x 100..120, y 100..120, which the throughPot check tests for. The hero walks
			// from (30, 110) to (170, 110) along that cell's row.
			GameService.instance.mode = GameModes.Play;
			GFieldItem pot = null;
			FieldMovable hero = null;
			Host.LoadScene("roof", () =>
			{
				GameObject grid = new GameObject("grid");
				grid.AddComponent<RawGFieldController>();
				GField field = grid.AddComponent<GField>();
				field.pixelsWidth = field.pixelsHeight = 200;
				field.columns = field.rows = 10;
				field.center = new Vector3(100f, 100f);
				grid.AddComponent<GFieldController>();
				pot = Item(new GameObject("pot"), RawGField.GameCellType.Pot, new Vector3(100f, 100f));
				GameObject gg = new GameObject("gg");
				gg.AddComponent<MovementController>();
				hero = gg.AddComponent<FieldMovable>();
				hero.speed = 100f;
				hero.allowedCells.AddRange(new[] { RawGField.GameCellType.Roof, RawGField.GameCellType.Player });
				hero.gFieldItem = Item(gg, RawGField.GameCellType.Player, new Vector3(30f, 110f));
				gg.AddComponent<TaskController>();
			});
			Cheats(true);
			if (shiftY)
				Press(KeyCode.Y, KeyCode.LeftShift);
			Assert.Equal(shiftY, hero.DEVUsePathFinding);

			hero.GetComponent<MovementController>().FireTargetChanged(new Vector3(170f, 110f), null);
			bool throughPot = false;
			// At speed 100, the straight 140 units take 1.4 s, which is 70 frames of 0.02 s. The
			// 150 frames leave room for the detour.
			for (int i = 0; i < 150; i++)
			{
				Frames(1, 0.02f);
				Vector3 at = hero.transform.position;
				throughPot |= at.x >= 100f && at.x < 120f && at.y >= 100f && at.y < 120f;
			}
			Assert.Equal(!shiftY, throughPot);
			Assert.Equal(new Vector2(170f, 110f), (Vector2)hero.transform.position);

			RawGField cells = GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField;
			// After N refreshes the field, the pot at (145, 45) lands in cells[2, 7] (45/20 gives
			// 2, 145/20 gives 7), so the first index comes from y. Its old cell, cells[5, 5], is
			// Roof again.
			pot.transform.position = new Vector3(145f, 45f);
			Press(KeyCode.N);
			Assert.Equal(new[] { RawGField.GameCellType.Roof, RawGField.GameCellType.Pot }, new[] { cells[5, 5], cells[2, 7] });
			Assert.Empty(Host.exceptions);
		}

		private static GFieldItem Item(GameObject go, RawGField.GameCellType type, Vector3 position)
		{
			GFieldItem item = go.AddComponent<GFieldItem>();
			item._itemType = type;
			// Items made here may overlap only Roof cells, and nothing is explicitly disallowed.
			item._allowedOverlapped = new System.Collections.Generic.List<RawGField.GameCellType> { RawGField.GameCellType.Roof };
			item._disallowedOverlapped = new System.Collections.Generic.List<RawGField.GameCellType>();
			go.transform.position = position;
			return item;
		}

		[Fact]
		public void WithCheatsTheMapShowsEveryRoofAndTheZeroLevelCardsUnlocked()
		{
			GameService.enableCheats = true;
			GameWorkflow workflow = FlowTests.Open();
			FlowTests.MapScene();
			workflow.Map();
			Frames(3);
			// The second roof stays locked in the profile, yet with cheats on its button is
			// enabled and it shows "fnishedLevel" and "0/30".
			MapRoof[] roofs = UnityEngine.Object.FindObjectOfType<MapRoofsController>().roofs.ToArray();
			System.Collections.Generic.List<MapLevelCard> cards = UnityEngine.Object.FindObjectOfType<MapLevelCardsController>().levelCards;
			Assert.True(GameService.instance.gameProgress.profile.profileProgress[RoofTypes.American_2].locked);
			Assert.All(roofs, roof => Assert.False(roof.buttonDisabled.disabled));
			Assert.Equal(new[] { "fnishedLevel", "0/30" }, new[] { roofs[1].spriteStatus.spriteName, roofs[1].labelStatistic.text });

			// Of the second roof's locked levels only the card named "...0.level" opens.
			cards[1].name = "10.level";
			UICamera.Click(roofs[1].gameObject);
			Frames(30);
			// The worked result: card 0 stays disabled, while card 1, renamed to end in "0.level",
			// opens.
			Assert.Equal(new[] { true, false }, new[] { cards[0].buttonDisabled.disabled, cards[1].buttonDisabled.disabled });
		}

		/// <summary>
		/// Awake marks the object with DontDestroyOnLoad, so a level load skips it as a kept root.
		/// OnLevelWasLoaded reaches it through the message sent to all live behaviours after the
		/// load.
		/// </summary>
		private class LevelLoadCounter : MonoBehaviour
		{
			public Action onLoad;

			private void Awake()
			{
				DontDestroyOnLoad(gameObject);
			}

			private void OnLevelWasLoaded(int level)
			{
				onLoad();
			}
		}

		#endregion

		#region Dev tools

		[Fact]
		public void ContextManagerBuildsTheTestContextUnderNextContextOnce()
		{
			GameObject next = new GameObject("next");
			ContextManager manager = Add<ContextManager>("context");
			manager.nextContext = next.transform;
			// The finally clears the context manager from the service even when the frame throws,
			// so later tests don't find it.
			try
			{
				Frames(1);
			}
			finally
			{
				ContextService.instance.contextManager = null;
			}

			Transform scene = next.transform.Find("context.scene.prefab(Clone)");
			Transform toolbox = scene.Find("Toolbox");
			Assert.Equal(new Vector3(0, -2, 0), toolbox.localPosition);
			Assert.Equal(new Vector3(1, 0, 0), toolbox.Find("Basket Prefab(Clone)").localPosition);
			Assert.Equal(new Vector3(2, 1, 0), scene.Find("pot.prefab(Clone)").localPosition);
			// No cloned prefab may be left at the root; every clone must sit under nextContext.
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
				Assert.False(go.transform.parent == null && go.name.EndsWith("(Clone)"), go.name + " left in the scene");
		}

		[Fact]
		public void ExportedContextItemsBuildBackTheSameTree()
		{
			GameObject scene = new GameObject("scene");
			ContextItem root = scene.AddComponent<ContextItem>();
			root.tagName = "Scene";
			root.attrs.Add(new ContextItemAttribute { attrName = "prefabName", attrValue = "exported.scene.prefab" });
			ContextItem pot = ProfilesTests.Child("pot", scene).AddComponent<ContextItem>();
			pot.tagName = "Pot";
			pot.attrs.Add(new ContextItemAttribute { attrName = "prefabName", attrValue = "exported.pot.prefab" });
			// A Position attribute with no value; the rebuilt pot must still come back at (3, 4,
			// 0).
			pot.attrs.Add(new ContextItemAttribute { attrName = "Position" });
			pot.transform.localPosition = new Vector3(3, 4, 0);
			Directory.CreateDirectory(Application.dataPath + "/dev/config/Resources");

			// The export goes to dev/config/Resources under Application.dataPath, which is why
			// that folder is created first.
			Assert.True(XMLContextBuilder.SExportItems("exported_context", root));

			XMLContextDescriptor descriptor = new XMLContextDescriptor();
			descriptor.xml = File.ReadAllText(Application.dataPath + "/dev/config/Resources/exported_context");
			GameObject target = new GameObject("target");
			new XMLContextBuilder().Build(descriptor, target.transform);
			Assert.Equal(new Vector3(3, 4, 0), target.transform.Find("exported.scene.prefab(Clone)/exported.pot.prefab(Clone)").localPosition);
		}

		/// <summary>
		/// The same builder makes both the saved pot and, through CreatePrefab, the prefab the
		/// loader clones, so the saved and the loaded trees match.
		/// </summary>
		private static GameObject LayoutPot(GameObject go)
		{
			Pot pot = go.AddComponent<Pot>();
			GameObject controller = ProfilesTests.Child("controller", go);
			controller.AddComponent<PotActionController>().stateManager = controller.AddComponent<StateManager>();
			PotLevelContextItem item = go.AddComponent<PotLevelContextItem>();
			item.pot = pot;
			item.isRootOfPrefab = true;
			item.prefabName = "layout.pot.prefab";
			return go;
		}

		private static GameObject LayoutPlace(GameObject go)
		{
			PotPositionContextItem item = go.AddComponent<PotPositionContextItem>();
			item.potPosition = go.AddComponent<PotPosition>();
			item.isRootOfPrefab = true;
			item.prefabName = "layout.place.prefab";
			return go;
		}

		[Fact]
		public void LevelLayoutSavesAndRestoresPotStatesAndFreePlaces()
		{
			// The old l.txt is deleted so the load below can only read what SaveContext writes
			// now.
			File.Delete(GameSettings("l.txt"));
			LevelContext level = Add<LevelContext>("level");
			GameObject pot = LayoutPot(ProfilesTests.Child("pot", level.gameObject));
			pot.transform.localPosition = new Vector3(1, 2, 0);
			// Sets the private current state index to 2. After the reload it must come back as
			// startStateIndex 2.
			Set(pot.GetComponentInChildren<StateManager>(), "_currentStateIndex", 2);
			GameObject place = LayoutPlace(ProfilesTests.Child("place", level.gameObject));
			place.GetComponent<PotPosition>().isFree = false;
			Assert.True(level.SaveContext());

			UnityEngine.Object.DestroyImmediate(pot);
			UnityEngine.Object.DestroyImmediate(place);
			Host.CreatePrefab("layout.pot.prefab", go => LayoutPot(go));
			Host.CreatePrefab("layout.place.prefab", go => LayoutPlace(go));
			Assert.True(level.LoadContext("l.txt"));

			PotLevelContextItem loadedPot = level.GetComponentInChildren<PotLevelContextItem>();
			Assert.Equal(new Vector3(1, 2, 0), loadedPot.transform.localPosition);
			Assert.Equal(2, loadedPot.GetComponentInChildren<StateManager>().startStateIndex);
			Assert.False(level.GetComponentInChildren<PotPosition>().isFree);
		}

		[Fact]
		public void ShiftEExportsTheStringsOfEveryRepositoryToTheLanguageFile()
		{
			ProfilesTests.Fresh();
			string file = GameSettings("strings/strings_eng");
			File.Delete(file);
			LocalizationService.instance.localizationManager = Add<LocalizationManager>("localization");
			foreach (string[] text in new[] { new[] { "MainMenu", "Play" }, new[] { "Game", "Harvest" }, new[] { "MainMenu", "Options" } })
			{
				UILabel label = ProfilesTests.Label(text[1], new GameObject("ui"), text[1]);
				// Three labels fall into two repositories (MainMenu twice, Game once), and the
				// export must list all three strings.
				label.gameObject.AddComponent<UILocalizer>().repositoryType = (LocalizationRepositoryTypes)Enum.Parse(typeof(LocalizationRepositoryTypes), text[0]);
			}
			Cheats(true);

			Press(KeyCode.E, KeyCode.LeftShift);

			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			Assert.Equal(3, doc.SelectNodes("strings/s").Count);
			foreach (string text in new[] { "Play", "Harvest", "Options" })
				Assert.NotNull(doc.SelectSingleNode("strings/s[text='" + text + "']"));
		}

		[Fact]
		public void ActionSoundsExportWritesTheEditedTable()
		{
			string file = GameSettings("action-sounds.xml");
			File.Delete(file);
			GameObject go = new GameObject("sound");
			go.SetActive(false);
			SoundManager sounds = go.AddComponent<SoundManager>();
			sounds.ImportActionSounds();
			int count = sounds.actionSounds.Count;
			Assert.True(count > 0);
			sounds.Reset();
			// Picks a value that differs from sounds[0]: 1, or 2 when sounds[0] is already 1. This
			// way the exported first SoundType shows the edit.
			SoundTypes edited = sounds.sounds[0] == (SoundTypes)1 ? (SoundTypes)2 : (SoundTypes)1;
			sounds.sounds[0] = edited;

			sounds.ExportActionSounds();

			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			Assert.Equal(count, doc.SelectNodes("ActionSounds/ActionSound").Count);
			Assert.Equal(edited.ToString(), doc.SelectSingleNode("ActionSounds/ActionSound/SoundType").InnerText);

			// Duplicating the first action makes Apply return false, and actionSounds keeps its
			// earlier count.
			sounds.actions.Add(sounds.actions[0]);
			sounds.sounds.Add(edited);
			Assert.False(sounds.Apply());
			Assert.Equal(count, sounds.actionSounds.Count);
		}

		/// <summary>
		/// BFS, and FindIt as the hero's DEV_BFSPathFinding uses it: the index it gives is the one of the
		/// working place reached among all those given, the wall's one included.
		/// </summary>
		[Fact]
		public void PathFindingGoesAroundWallsToTheWorkingPlaceItNames()
		{
			// The wall fills the first two cells of the middle row. From (0, 0), the only way down
			// is through column 2.
			int[,] map = {
				{ 0, 0, 0 },
				{ 1, 1, 0 },
				{ 0, 0, 0 } };
			int reached;
			// Of the targets, (1, 0) is a wall cell, so reached is 1, the index of (2, 0), and the
			// path ends there.
			System.Collections.Generic.List<Pair> cells = FindPath.FindIt((int[,])map.Clone(), new Pair(0, 0), new System.Collections.Generic.List<Pair> { new Pair(1, 0), new Pair(2, 0) }, out reached);
			Assert.Equal(1, reached);
			Assert.Equal(new Pair(2, 0), cells[cells.Count - 1]);

			// The seven cells are (0,0), (0,1), (0,2), (1,2), (2,2), (2,1), (2,0), so Pair takes
			// the row first.
			System.Collections.Generic.List<Pair> path = FindPath.BFS(0, 0, 2, 0, map);
			Assert.Equal(7, path.Count);
			Assert.Equal(new Pair(0, 2), path[2]);
			Assert.Equal(new Pair(2, 0), path[6]);
			// Walling (1, 2) closes the only gap, so BFS gives an empty path.
			map[1, 2] = 1;
			Assert.Empty(FindPath.BFS(0, 0, 2, 0, map));
		}

		[Fact]
		public void DevGridPathFinderStepsDiagonallyAroundBlockedCellsInsideTheBorder()
		{
			_GameField field = new _GameField(6, 5);
			// Plants at _field[1][2] and _field[2][2] block the straight way from (1, 1) to (3,
			// 1). The path goes round them through (1,2), (2,3) and (3,2), with diagonal steps.
			field._field[1][2] = field._field[2][2] = FieldItems.Plant;

			FieldPos[] path = field._pathFinder.FindPath(new FieldPos(1, 1), new FieldPos(3, 1)).ToArray();
			Assert.Equal(new[] { new FieldPos(1, 1), new FieldPos(1, 2), new FieldPos(2, 3), new FieldPos(3, 2), new FieldPos(3, 1) }, path);
			Assert.True(field.CanMove(new FieldPos(2, 3)));
			// A Stock at _field[3][2] closes the detour, so no path is found. A start at (0, 1),
			// with a first coordinate of 0, also gives none.
			field._field[3][2] = FieldItems.Stock;
			Assert.Empty(field._pathFinder.FindPath(new FieldPos(1, 1), new FieldPos(3, 1)));
			Assert.Empty(field._pathFinder.FindPath(new FieldPos(0, 1), new FieldPos(1, 1)));
		}

		[Fact]
		public void AnimationFadeTesterRunsWhileTheVerticalAxisIsPushed()
		{
			GameObject target = new GameObject("target");
			Animation animation = target.AddComponent<Animation>();
			animation.wrapMode = WrapMode.Loop;
			Add<AnimationFadeTester>("tester").targetObject = target;

			// A vertical axis of 0.5 enables the "run" state. Back at 0, "idle" is enabled and
			// "run" is disabled.
			Input.SetAxis("Vertical", 0.5f);
			Frames(1);
			Assert.True(animation["run"].enabled);
			Input.SetAxis("Vertical", 0f);
			Frames(1);
			Assert.True(animation["idle"].enabled);
			Assert.False(animation["run"].enabled);
		}

		[Fact]
		public void DemoReloadRebuildsTheSceneAndTesterAddsSpammerPanels()
		{
			int builds = 0;
			Host.LoadScene("Demo", () => { builds++; new GameObject("demo").AddComponent<tk2dDemoReloadController>(); });
			// Renaming the built object shows the rebuild: after Reload, the builder has run
			// twice, a new "demo" exists and "changed" is gone.
			GameObject.Find("demo").name = "changed";
			UICamera.Deliver(GameObject.Find("changed"), "Reload");
			Frames(1);
			Assert.Equal(2, builds);
			Assert.NotNull(GameObject.Find("demo"));
			Assert.Null(GameObject.Find("changed"));

			GameObject panel = new GameObject("panel");
			Tester tester = Add<Tester>("tester");
			tester.panel = panel;
			// Each click adds one SpammerPanel clone under the panel, so two clicks give two
			// children.
			UICamera.Click(tester.gameObject);
			UICamera.Click(tester.gameObject);
			Assert.Equal(2, panel.transform.childCount);
			Assert.Equal("SpammerPanel(Clone)", panel.transform.GetChild(0).name);
		}

		#endregion
	}
}
