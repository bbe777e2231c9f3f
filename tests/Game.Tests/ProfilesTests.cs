/*
 * Runs xunit checks on player profiles, saving and loading, progress data, scene mementos and the
 * options windows. Each check builds its UI hierarchy in code, fills the controllers' fields by
 * name, and drives them with delivered messages, clicks or key presses. It then reads back the
 * files, the current profile and the event counts. The state shared between checks is held in
 * singletons such as GameService.instance and PercistanceService.instance, and in files under
 * Application.persistentDataPath. For that reason most checks start by calling Profiles or Fresh,
 * which replace that state, before building anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Profiles, persistence and options: the profile windows, saving and loading profiles, progress
	/// data, position saving, scene mementos and the options window.
	/// </summary>
	public class ProfilesTests : GameTest
	{
		#region Helpers

		/// <summary>
		/// Every window here is built from these children, so its layout follows the prefab's names
		/// and deactivating the root deactivates everything under it.
		/// </summary>
		internal static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>
		/// The text is assigned even when it is empty, so slot labels start blank rather than with
		/// a component default.
		/// </summary>
		internal static UILabel Label(string name, GameObject parent, string text = "")
		{
			UILabel label = Child(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// Checks read boxCollider.enabled as a button's enabled state, so the collider is added
		/// before UIButtonDisabled. The sprite becomes its target.
		/// </summary>
		private static UIButtonDisabled Button(string name, GameObject parent)
		{
			GameObject go = Child(name, parent);
			go.AddComponent<BoxCollider>();
			UISprite sprite = go.AddComponent<UISprite>();
			UIButtonDisabled button = go.AddComponent<UIButtonDisabled>();
			button.target = sprite;
			return button;
		}

		/// <summary>
		/// A new game progress (its own event dispatcher) whose current profile is a new one named name.
		/// </summary>
		internal static Profile_ Fresh(string name = "Player")
		{
			// Swapping the whole progress object also gives it a new event dispatcher, so handlers
			// hooked by an earlier check cannot fire here.
			Set(GameService.instance, "_gameProgress", new GameProgress_());
			GameProgress_ progress = GameService.instance.gameProgress;
			// The created profile must be made current here, because Current and the services read
			// it back from gameProgress.profile.
			progress.profile = progress.CreateProfile(name);
			return progress.profile;
		}

		internal static string ProfileFile(string name)
		{
			// For "Bob" this gives persistentDataPath/profiles/Bob.profile, the path the
			// assertions check for existence.
			return Path.Combine(Application.persistentDataPath, "profiles", name + ".profile");
		}

		/// <summary>
		/// No profiles folder (as on a first run), then one saved profile per name; the last is current.
		/// </summary>
		internal static void Profiles(params string[] names)
		{
			// The folder is deleted recursively so profiles written by earlier checks never show
			// up in the lists built below.
			string folder = Path.Combine(Application.persistentDataPath, "profiles");
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			// The throwaway "none" profile gives CreateProfile a current progress to work from
			// before any named profile exists on disk.
			Fresh("none");
			foreach (string name in names)
				PercistanceService.instance.CreateProfile(name);
		}

		private static Profile_ Current
		{
			// Read through gameProgress on each call because loading or creating a player puts a
			// different profile object there.
			get { return GameService.instance.gameProgress.profile; }
		}

		/// <summary>
		/// The main menu's windows as its prefab holds them: the menu controller, and the profile window
		/// with five name slots, the name input, the buttons and the delete confirmation.
		/// </summary>
		private sealed class Menu
		{
			public GameObject root, profilesPanel, optionsPanel, confirm, tip;
			public UIMainMenuController menu;
			public UIProfilesMenuController profiles;
			public UILabel nickname, left, right, tipLabel;
			public UIInput input;
			public List<UILabel> slots = new List<UILabel>();
			public UIButtonDisabled leftButton, rightButton, up, down;
			public UIScrollBar bar;

			/// <summary>
			/// maxPlayers defaults to 6, and a check passes 2 to reach the player limit with only
			/// two saved names. The root stays inactive while components are added, so none of them
			/// wakes before its fields are filled.
			/// </summary>
			public Menu(int maxPlayers = 6)
			{
				root = new GameObject("ui.mainmenu");
				root.SetActive(false);
				menu = root.AddComponent<UIMainMenuController>();
				profilesPanel = Child("profiles", root);
				optionsPanel = Child("options", root);
				Set(menu, "uiBackgroundBlackout", Child("blackout", root));
				Set(menu, "uiOptionsPanel", optionsPanel);
				Set(menu, "uiProfilesPanel", profilesPanel);
				Set(menu, "uiFirstStart", Child("first.start", root));
				Set(menu, "uiPanelExitDialog", Child("exit", root).AddComponent<UIPanel>());
				Set(menu, "uiLabelNickname", Label("menu.nickname", root));

				profiles = profilesPanel.AddComponent<UIProfilesMenuController>();
				Set(menu, "uiProfilesMenuController", profiles);
				nickname = Label("nickname", profilesPanel);
				input = nickname.gameObject.AddComponent<UIInput>();
				// Edits in the name field reach the profiles controller as an InputLabelModified
				// message; this is what relabels the left button while typing.
				input.eventReceiver = profilesPanel;
				input.functionName = "InputLabelModified";
				confirm = Child("confirm", profilesPanel);
				tip = Child("tip", profilesPanel);
				tipLabel = Label("tip.label", tip);
				// The tip controller gets its label so a check can read the "Players Limit" text
				// it shows.
				Set(tip.AddComponent<UITipController>(), "label", tipLabel);
				bar = Child("bar", profilesPanel).AddComponent<UIScrollBar>();
				// Exactly five name slots, so a list of seven names needs the scroll bar.
				for (int i = 0; i < 5; i++)
					slots.Add(Label("slot" + i, profilesPanel));
				left = Label("left.label", profilesPanel);
				right = Label("right.label", profilesPanel);
				leftButton = Button("left", profilesPanel);
				rightButton = Button("right", profilesPanel);
				up = Button("up", profilesPanel);
				down = Button("down", profilesPanel);
				// The array holds name and value pairs. For example, fields[0] and fields[1] set
				// uiMainMenuController to menu. The four texts are the labels the assertions
				// compare against.
				object[] fields = {
					"uiMainMenuController", menu, "uiScrollBar", bar, "confirmDeletePlayerDialog", confirm,
					"uiLabelLeftBtn", left, "uiLabelRightBtn", right, "uiBtnLeft", leftButton, "uiBtnRight", rightButton,
					"uiTip", tip, "listElements", slots, "uiLabelNickname", nickname, "uiInputName", input,
					"loadPlayerText", "Load", "deletePlayerText", "Delete", "createPlayerText", "Create",
					"cancelText", "Cancel", "maxPlayers", maxPlayers, "uiBtnSLUp", up, "uiBtnSLDown", down };
				// The loop steps by two to take one pair per pass, so an odd-length array would
				// read past its end.
				for (int i = 0; i < fields.Length; i += 2)
					Set(profiles, (string)fields[i], fields[i + 1]);
				// Activation comes last so the controllers wake with every field already set.
				root.SetActive(true);
			}

			/// <summary>
			/// The Profiles button of the main menu.
			/// </summary>
			public void Open()
			{
				// UIMainMenuController on the root receives OnProfilesTapped, which the first
				// check expects to open the profiles panel.
				UICamera.Deliver(root, "OnProfilesTapped");
			}

			public void Send(string message, object arg = null)
			{
				UICamera.Deliver(profilesPanel, message, arg);
			}

			/// <summary>
			/// A click on the slot showing name: the name is picked, then the click on a button takes the
			/// focus from the name field.
			/// </summary>
			public void Pick(string name)
			{
				// The message name carries the slot index. A name shown in the second slot sends
				// "OnListElementClicked1".
				Send("OnListElementClicked" + slots.FindIndex(s => s.text == name));
				input.selected = false;
			}

			public void Type(string text)
			{
				// The text goes to the input as keystrokes, so "\b" erases a character and "\r"
				// acts as Return.
				UICamera.Deliver(input.gameObject, "OnInput", text);
			}
		}

		#endregion

		#region Profile window

		[Fact]
		public void ProfileWindowListsFiveNamesAndScrollsThroughTheRest()
		{
			// Seven names against five slots forces scrolling. The expected order is taken from
			// GetProfilesList, so the check does not depend on creation order.
			Profiles("Ann", "Bob", "Cid", "Dan", "Eve", "Fay", "Gus");
			List<string> names = PercistanceService.instance.GetProfilesList();
			Menu m = new Menu();
			m.Open();

			Assert.True(m.profilesPanel.activeSelf);
			Assert.Equal(names.GetRange(0, 5), m.slots.ConvertAll(s => s.text));
			// Gus was created last, so Gus is current and fills the name field.
			Assert.Equal("Gus", m.input.text);
			Assert.True(m.bar.gameObject.activeSelf);
			// At the top of the list, scrolling up is disabled and scrolling down is enabled.
			Assert.False(m.up.boxCollider.enabled);
			Assert.True(m.down.boxCollider.enabled);

			// One step down shifts the window by one name, to names[1] through names[5].
			m.Send("OnScrollDown");
			Assert.Equal(names.GetRange(1, 5), m.slots.ConvertAll(s => s.text));
			Assert.True(m.up.boxCollider.enabled);

			// A scroll value of 1 jumps to the end. With seven names and five slots the last
			// window starts at index 7 - 5 = 2, so scrolling down is disabled.
			m.bar.scrollValue = 1f;
			m.Send("OnScrollBarChanged");
			Assert.Equal(names.GetRange(2, 5), m.slots.ConvertAll(s => s.text));
			Assert.False(m.down.boxCollider.enabled);

			// names[3] sits in slot 1 of the window 2..6. Picking an existing name turns the
			// buttons into Load and Delete.
			m.Pick(names[3]);
			Assert.Equal(names[3], m.nickname.text);
			Assert.Equal("Load", m.left.text);
			Assert.Equal("Delete", m.right.text);
		}

		[Fact]
		public void EnterOnANewNameCreatesThePlayerKeepingTheVideoOptions()
		{
			Profiles("Ann");
			Current.options.videoOptions.fullScreen = false;
			Menu m = new Menu();
			m.Open();
			// The field starts with "Ann". Three backspaces clear it, and "Bob" is a new name, so
			// the left button offers Create.
			m.Type("\b\b\bBob");
			Assert.Equal("Create", m.left.text);

			// Return acts as the left button. Bob is created and made current, the panel closes,
			// and fullScreen false is kept from Ann's options.
			m.Type("\r");

			Assert.True(File.Exists(ProfileFile("Bob")));
			Assert.Equal("Bob", Current.descriptor.name);
			Assert.False(Current.options.videoOptions.fullScreen);
			Assert.False(m.profilesPanel.activeSelf);
			// The names are sorted first because the service's order is not part of what is
			// checked.
			Assert.Equal(new[] { "Ann", "Bob" }, PercistanceService.instance.profiles.ToArray().Sorted());
		}

		[Fact]
		public void LoadingAPlayerSavesTheCurrentOneAndReadsTheChosen()
		{
			Profiles("Ann");
			Current.profileProgress.progressData.moneyBox = 3;
			// Ann is saved with 3, then Bob is created and holds 5 without an explicit save.
			ProfileService.instance.SaveProfile();
			PercistanceService.instance.CreateProfile("Bob");
			Current.profileProgress.progressData.moneyBox = 5;
			int profileEvents = 0;
			// The handler counts Profile events on the current dispatcher, and the switch to Ann
			// must fire exactly one.
			GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Profile] += t => profileEvents++;
			Menu m = new Menu();
			m.Open();

			m.Pick("Ann");
			m.Send("OnLeftBtn");

			Assert.Equal("Ann", Current.descriptor.name);
			Assert.Equal(3, Current.profileProgress.progressData.moneyBox);
			Assert.Equal(1, profileEvents);
			// Reading Bob back with 5 shows that loading Ann saved Bob first.
			Assert.True(PercistanceService.instance.LoadProfile("Bob"));
			Assert.Equal(5, Current.profileProgress.progressData.moneyBox);
		}

		[Fact]
		public void DeletingAPlayerAsksFirstThenLoadsTheFirstListed()
		{
			Profiles("Ann", "Bob", "Cid");
			Menu m = new Menu();
			m.Open();
			m.Pick("Bob");

			// Bob is an existing name, so the right button is Delete. It only opens the
			// confirmation, and the file stays until OnConfirmDelete arrives.
			m.Send("OnRightBtn");
			Assert.True(m.confirm.activeSelf);
			Assert.True(File.Exists(ProfileFile("Bob")));
			m.Send("OnConfirmDelete");

			Assert.False(File.Exists(ProfileFile("Bob")));
			Assert.False(m.confirm.activeSelf);
			Assert.DoesNotContain("Bob", m.slots.ConvertAll(s => s.text));
			// After a deletion the player shown in the first slot becomes current.
			Assert.Equal(m.slots[0].text, Current.descriptor.name);
		}

		[Fact]
		public void TheOnlyPlayerCannotBeDeletedAndNoPlayerIsAddedPastTheLimit()
		{
			Profiles("Ann");
			Menu single = new Menu();
			single.Open();
			// With a single saved player, Delete is disabled.
			Assert.False(single.rightButton.boxCollider.enabled);

			Host.Reset();
			Profiles("Ann", "Bob");
			// maxPlayers is 2 and two players exist, so a third name is refused.
			Menu m = new Menu(2);
			m.Open();
			m.Type("\b\b\bCid");
			// Create is disabled, and Return shows the "Players Limit" tip instead of writing Cid,
			// so Bob stays current.
			Assert.False(m.leftButton.boxCollider.enabled);
			m.Type("\r");

			Assert.False(File.Exists(ProfileFile("Cid")));
			Assert.True(m.tip.activeSelf);
			Assert.Equal("Players Limit", m.tipLabel.text);
			Assert.Equal("Bob", Current.descriptor.name);
		}

		[Fact]
		public void SavingWritesTheConfigAndTheProfileButNeverTheDummy()
		{
			// No folder and an unsaved profile named Saver. The save must return true and write
			// both the profile file and config.dat.
			Profiles();
			Fresh("Saver");
			Assert.True(ProfileService.instance.SaveProfile());
			Assert.True(File.Exists(ProfileFile("Saver")));
			using (FileStream config = File.OpenRead(Path.Combine(Application.persistentDataPath, "config.dat")))
				Assert.Equal("Saver", new BinaryFormatter().Deserialize(config));

			// The dummy profile is refused: SaveProfile returns false and no dummy file appears.
			GameService.instance.gameProgress.profile = DummyProfile.instance;
			Assert.False(ProfileService.instance.SaveProfile());
			Assert.False(File.Exists(ProfileFile("dummy")));
		}

		/// <summary>
		/// A serializable type from outside the game; loading it marks built.
		/// </summary>
		[Serializable]
		private sealed class Outsider
		{
			/// <summary>
			/// The flag is static so the check can read it after the formatter has run.
			/// OnDeserialized sets it only when an instance is actually built.
			/// </summary>
			public static bool built;

			[OnDeserialized]
			private void Built(StreamingContext context)
			{
				built = true;
			}
		}

		[Fact]
		public void AProfileFileHoldingATypeFromOutsideTheGameIsTreatedAsBrokenAndNotBuilt()
		{
			Profiles("Ann");
			Profile_ ann = Current;
			// Ann's file is overwritten with an Outsider graph in place of a profile.
			using (FileStream file = File.Create(ProfileFile("Ann")))
				new BinaryFormatter().Serialize(file, new Outsider());
			// The flag is cleared after writing, so only the load that follows can set it.
			Outsider.built = false;

			PercistanceService.instance.LoadConfig(false);
			// The load still reports true, but Outsider is never built and Current stays the same
			// object. The file is treated as broken rather than applied.
			Assert.True(ProfileService.instance.LoadProfile(false));

			Assert.False(Outsider.built);
			Assert.Same(ann, Current);
		}

		#endregion

		#region Older profile screen

		private static ExtendedUITextList TextList(GameObject parent)
		{
			// ExtendedUITextList is given a scroll bar and a selection sprite before use.
			ExtendedUITextList list = Child("list", parent).AddComponent<ExtendedUITextList>();
			list.scrollBar = Child("bar", parent).AddComponent<UIScrollBar>();
			list.selection = Child("selection", parent).AddComponent<UISprite>();
			return list;
		}

		/// <summary>
		/// "Bob" goes through the Return key and is accepted. "B@b" goes through a click and is
		/// refused, because validate returns 3 for it, so no file, no main menu, and the init
		/// screen survives.
		/// </summary>
		[Theory]
		[InlineData("Bob", true, true)]
		[InlineData("B@b", false, false)]
		public void FirstProfileButtonCreatesTheProfileAndShowsTheMainMenu(string name, bool returnKey, bool created)
		{
			Profiles();
			GameObject workflowObject = new GameObject("workflow");
			// The workflow object stays inactive, so GameWorkflow is only a holder for
			// _goInitProfile and does not run itself.
			workflowObject.SetActive(false);
			GameService.instance.gameWorkflow = workflowObject.AddComponent<GameWorkflow>();
			GameObject initScreen = new GameObject("ui.init.profile.prefab(Clone)");
			Set(GameService.instance.gameWorkflow, "_goInitProfile", initScreen);
			FirstProfileCreateButton button = Child("create", initScreen).AddComponent<FirstProfileCreateButton>();
			button.input = Child("name", initScreen).AddComponent<UIInput>();
			button.input.text = name;

			if (returnKey)
			{
				// The field is selected so Return reaches it. The key is held for one frame and
				// then released.
				button.input.selected = true;
				Input.SetKey(KeyCode.Return, true);
				Frames(1);
				Input.SetKey(KeyCode.Return, false);
			}
			else
				UICamera.Click(button.gameObject);
			// One more frame lets the deferred destroy and the new main menu happen before the
			// checks.
			Frames(1);

			Assert.Equal(created, File.Exists(ProfileFile(name)));
			// Comparing with null uses Unity's equality, which is true once the init screen has
			// been destroyed.
			Assert.Equal(created, initScreen == null);
			Assert.Equal(created, GameObject.Find("ui.mainmenu.prefab(Clone)") != null);
			if (created)
				Assert.Equal(name, Current.descriptor.name);
		}

		/// <summary>
		/// The older profile screen: the name list filled from the saved profiles, the name field and the create button.
		/// </summary>
		private static ProfilesCreateButton OlderScreen()
		{
			// LoadProfilesList shares the button's text list and scroll bar. One frame lets it
			// fill the list from the saved profiles before any lookup.
			GameObject screen = new GameObject("profiles.screen");
			ProfilesCreateButton button = Child("create", screen).AddComponent<ProfilesCreateButton>();
			button.textList = TextList(screen);
			button.input = Label("name", screen).gameObject.AddComponent<UIInput>();
			LoadProfilesList list = screen.AddComponent<LoadProfilesList>();
			list.textList = button.textList;
			list.scrollBar = button.textList.scrollBar;
			Frames(1);
			return button;
		}

		[Fact]
		public void FirstStartScreenGoesWithItsProfileSoALaterReturnKeepsThePlayer()
		{
			Profiles();
			GameWorkflow workflow = FlowTests.Open();
			UIMainMenuController menu = FlowTests.MainMenu();
			GameObject initScreen = new GameObject("ui.init.profile.prefab(Clone)");
			Set(workflow, "_goInitProfile", initScreen);
			// The first-start panel and its children are activated, and the name label is filled,
			// so Return creates Mira.
			FlowTests.Field<GameObject>(menu, "uiFirstStart").SetActiveRecursively(true);
			menu.gameObject.AddComponent<HotkeysManager>();
			FlowTests.Field<UILabel>(menu, "uiLabelFirstStartName").text = "Mira";
			FlowTests.Press(KeyCode.Return);
			// Creating the first profile destroys the init screen.
			Assert.True(initScreen == null);
			Current.profileProgress.progressData.moneyBox = 66;

			// A second Return must leave Mira current with moneyBox 66, so no new profile replaces
			// her.
			FlowTests.Press(KeyCode.Return);
			Assert.Equal("Mira", Current.descriptor.name);
			Assert.Equal(66, Current.profileProgress.progressData.moneyBox);
		}

		[Fact]
		public void OlderScreenCreatesANewNameThenLoadsIt()
		{
			Profiles("Ann");
			ProfilesCreateButton button = OlderScreen();
			// Ann is the only saved name, so she is at index 0.
			Assert.Equal(0, button.textList.getIndex("Ann"));

			// A name that is not listed is created, made current and added to the list.
			button.input.text = "Bob";
			UICamera.Click(button.gameObject);
			Assert.True(File.Exists(ProfileFile("Bob")));
			Assert.Equal("Bob", Current.descriptor.name);
			Assert.True(button.textList.getIndex("Bob") >= 0);

			// Bob now holds 7. Clicking with Ann loads Ann, and reading Bob back with 7 proves he
			// was saved first.
			Current.profileProgress.progressData.moneyBox = 7;
			button.input.text = "Ann";
			UICamera.Click(button.gameObject);
			Assert.Equal("Ann", Current.descriptor.name);
			PercistanceService.instance.LoadProfile("Bob");
			Assert.Equal(7, Current.profileProgress.progressData.moneyBox);
		}

		[Fact]
		public void OlderScreenReturnKeepsAListedNameAndSavesTheCurrentPlayerBeforeANewOne()
		{
			Profiles("Nina");
			Current.profileProgress.progressData.moneyBox = 88;
			ProfilesCreateButton button = OlderScreen();
			button.input.text = "Nina";
			button.input.selected = true;
			// Return on the listed current name keeps Nina's 88, and she stays at index 0 with no
			// duplicate.
			FlowTests.Press(KeyCode.Return);
			Assert.Equal(88, Current.profileProgress.progressData.moneyBox);
			Assert.Equal(0, button.textList.getIndex("Nina"));

			Current.profileProgress.progressData.moneyBox = 55;
			button.input.text = "Tom";
			// A new name saves the current player first, so Nina reads back with 55 while Tom
			// becomes current.
			FlowTests.Press(KeyCode.Return);
			Assert.Equal("Tom", Current.descriptor.name);
			PercistanceService.instance.LoadProfile("Nina");
			Assert.Equal(55, Current.profileProgress.progressData.moneyBox);
		}

		[Fact]
		public void OlderScreenDeleteAsksAndRemovesTheNameFromTheList()
		{
			Profiles("Ann", "Bob");
			GameObject screen = new GameObject("profiles.screen");
			// The message box starts hidden. Delete shows it, No hides it, and Yes deletes the
			// player whose name the picked label holds.
			GameObject box = Child("message.box", screen);
			box.SetActive(false);
			LoadProfilesList list = screen.AddComponent<LoadProfilesList>();
			list.textList = TextList(screen);
			list.scrollBar = list.textList.scrollBar;
			ProfilesDeleteButton delete = Child("delete", screen).AddComponent<ProfilesDeleteButton>();
			delete.messageBox = box;
			noButtonProcessor no = Child("no", box).AddComponent<noButtonProcessor>();
			no.messageBox = box;
			yesButtonProcessor yes = Child("yes", box).AddComponent<yesButtonProcessor>();
			yes.messageBox = box;
			yes.loadProfilesList = list;
			yes.profileNameContainer = Label("picked", screen, "Bob");
			Frames(1);

			UICamera.Click(delete.gameObject);
			Assert.True(box.activeSelf);
			UICamera.Click(no.gameObject);
			Assert.False(box.activeSelf);
			Assert.True(File.Exists(ProfileFile("Bob")));

			UICamera.Click(delete.gameObject);
			UICamera.Click(yes.gameObject);
			Assert.False(box.activeSelf);
			Assert.False(File.Exists(ProfileFile("Bob")));
			// After Yes, Bob is gone from the disk and from the list, and Ann is at index 0.
			Assert.Equal(-1, list.textList.getIndex("Bob"));
			Assert.Equal(0, list.textList.getIndex("Ann"));
		}

		/// <summary>
		/// Code 0 means valid, 1 empty, 2 too long and 3 a character outside the allowed set.
		/// "Seventeen-letters" has 9 + 1 + 7 = 17 characters and gets 2. "Sixteen letters." has 7 +
		/// 1 + 8 = 16 characters and passes.
		/// </summary>
		[Theory]
		[InlineData("", 1)]
		[InlineData("Seventeen-letters", 2)]
		[InlineData("B@b", 3)]
		[InlineData("Sixteen letters.", 0)]
		[InlineData("B", 0)]
		public void OlderScreenAcceptsNamesOfOneToSixteenPlainCharacters(string name, int code)
		{
			Assert.Equal(code, profileNameChangeProcessor.validate(name));
		}

		[Fact]
		public void NicknamesAreKeptInPlayerPrefs()
		{
			// This is a round trip through ProfileManager. The sorting lets the load return the
			// names in any order.
			ProfileManager.SavePlayer(new List<string> { "Ann", "Bob", "Cid" });
			ProfileManager.SaveSelectedPlayer("Bob");

			Assert.Equal(new[] { "Ann", "Bob", "Cid" }, ProfileManager.LoadPlayers().ToArray().Sorted());
			Assert.Equal("Bob", ProfileManager.LoadSelectedPlayer());
		}

		#endregion

		#region Progress and persistence

		[Fact]
		public void LevelStarsOnlyRiseAndRollUpToTheRoofAndProfile()
		{
			ProfileProgress progress = Fresh().profileProgress;
			// A level must be started so that roofProgress.levelProgress points at Level_1.
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			List<string> events = new List<string>();
			GameService.instance.gameProgress.eventDispatcher[DigitalDataTypes.Level_Stars] += (t, o, n) => events.Add(o + ">" + n);
			LevelProgressData level = progress.roofProgress.levelProgress.progressData;

			// Stars fire only when they rise: 0>2, then 2>3. Setting 1 keeps 3 and only records
			// lastLevelStars.
			level.stars = 2;
			level.stars = 3;
			level.stars = 1;
			// Level_2 adds its own 0>2 event, so the roof total is 3 + 2 = 5, and the roof and
			// profile report the same figure.
			progress[LevelTypes.Level_2].progressData.stars = 2;

			Assert.Equal(new[] { "0>2", "2>3", "0>2" }, events.ToArray());
			Assert.Equal(3, level.stars);
			Assert.Equal(1, level.lastLevelStars);
			Assert.Equal(5, progress.roofProgress.progressData.stars);
			Assert.Equal(5, progress.roofProgress.stars);
			Assert.Equal(5, progress.progressData.stars);
		}

		[Fact]
		public void MoneyAndCrystalsFireTheirEventsAndKeepTheirTotals()
		{
			ProfileProgress progress = Fresh().profileProgress;
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			List<string> events = new List<string>();
			GameProgressEventDispatcher dispatcher = GameService.instance.gameProgress.eventDispatcher;
			foreach (DigitalDataTypes type in new[] { DigitalDataTypes.Level_Money, DigitalDataTypes.Profile_Crystals, DigitalDataTypes.Profile_MoneyBox })
				dispatcher[type] += (t, o, n) => events.Add(t + " " + o + ">" + n);
			LevelProgressData level = progress.roofProgress.levelProgress.progressData;

			// Money and crystals fire on a fall as well as a rise.
			level.money = 50;
			level.money = 30;
			progress.progressData.crystals = 10;
			progress.progressData.crystals = 4;
			progress.progressData.moneyBox = 7;

			Assert.Equal(new[] { "Level_Money 0>50", "Level_Money 50>30", "Profile_Crystals 0>10", "Profile_Crystals 10>4", "Profile_MoneyBox 0>7" }, events.ToArray());
			// level.allMoney stays 50 after money drops to 30. level.allCrystals reads 10 while
			// the profile's allCrystals reads 4.
			Assert.Equal(50, level.allMoney);
			Assert.Equal(10, level.allCrystals);
			Assert.Equal(4, progress.progressData.allCrystals);
		}

		[Fact]
		public void ProfileProgressRecordsUnlocksTutorialsAchievementsAndBestScores()
		{
			Profile_ profile = Fresh("Best");
			ProfileProgress progress = profile.profileProgress;
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			int achievements = 0;
			GameService.instance.gameProgress.eventDispatcher.onAchievement += t => achievements++;

			// The first unlock records American_2 and Level_2 as the last unlocked. Unlocking
			// Level_1 then moves it there, and re-unlocking Level_2 leaves it at Level_1.
			progress.UnlockLevel(LevelTypes.Level_2, RoofTypes.American_2);
			Assert.Equal(RoofTypes.American_2, progress.lastUnlockedRoofUid);
			Assert.Equal(LevelTypes.Level_2, progress.lastUnlockedLevelUid);
			Assert.False(progress[RoofTypes.American_2, LevelTypes.Level_2].locked);
			progress.UnlockLevel(LevelTypes.Level_1, RoofTypes.American_1);
			progress.UnlockLevel(LevelTypes.Level_2, RoofTypes.American_2);
			Assert.Equal(LevelTypes.Level_1, progress.lastUnlockedLevelUid);
			// Unlocking never moves the player: the current roof and level stay those given to
			// StartLevel.
			Assert.Equal(RoofTypes.American_1, progress.roofUid);
			Assert.Equal(LevelTypes.Level_1, progress.roofProgress.levelUid);

			progress.CompleteTutorial(TutorialTypes.Greating);
			Assert.True(progress.IsTutorialComlpleted(TutorialTypes.Greating));
			Assert.False(progress.IsTutorialComlpleted((TutorialTypes)2));

			Assert.True(progress.progressData.AddAchievement(AchievementTypes.Gather_X_Vegetables));
			// A repeated achievement returns false and fires no second event. The level's count
			// stays 1.
			Assert.False(progress.progressData.AddAchievement(AchievementTypes.Gather_X_Vegetables));
			Assert.Equal(1, achievements);
			Assert.Equal(1, progress.roofProgress.levelProgress.progressData.achievementsCount);

			// Setting money to 40 records a best score of 40 at once. 20 does not beat it, and 60
			// does, storing the profile's name with the score.
			progress.roofProgress.levelProgress.progressData.money = 40;
			Assert.Equal(40, progress.progressData.bestLevelScore.money);
			progress.roofProgress.levelProgress.progressData.money = 20;
			Assert.False(progress.progressData.UpdateBestResult(profile));
			progress.roofProgress.levelProgress.progressData.money = 60;
			Assert.True(progress.progressData.UpdateBestResult(profile));
			Assert.Equal("Best", progress.progressData.bestLevelScore.profileName);
		}

		[Fact]
		public void LevelStatisticCountsPlantsAndItemsByType()
		{
			LevelStatisticManager statistic = Fresh().profileProgress.roofProgress.levelProgress.statistic;
			List<string> events = new List<string>();
			GameProgressEventDispatcher dispatcher = GameService.instance.gameProgress.eventDispatcher;
			dispatcher[DigitalDataTypes.Statistic_PlantsCount] += (t, o, n) => events.Add("plants " + o + ">" + n);
			dispatcher.onItemCountOnSceneChanged += (i, o, n) => events.Add("item" + i + " " + o + ">" + n);
			GameObject pots = new GameObject("pots");
			pots.SetActive(false);
			Plant tomato = pots.AddComponent<Plant>();
			Plant carrot = Child("carrot", pots).AddComponent<Plant>();
			carrot.fruit = FruitTypes.Carrot;
			tomato.fruit = FruitTypes.Tomato;

			// Plants add up to 1 + 2 + 1 = 4. Removing one tomato with true gives 3 and drops the
			// tomato's component, so two tomatoes remain with no components.
			statistic.AddPlant(tomato, 1);
			statistic.AddPlant(tomato, 2);
			statistic.AddPlant(carrot, 1);
			statistic.RemovePlant(tomato, 1, true);
			// Removing five carrots with false leaves the carrot count at 0 but keeps its
			// component. The event reports 3>-2, while plantsCount ends at 0.
			statistic.RemovePlant(carrot, 5, false);
			// Items of type 7 go 0>2, then 2>3, and removing 3 brings them back to 0.
			statistic.AddItem(7, 2);
			statistic.AddItem(7, 1);
			statistic.RemoveItem(7, 3);

			StatisticItem<Plant> tomatoes = statistic.plants.Find(i => i.type == FruitTypes.Tomato);
			StatisticItem<Plant> carrots = statistic.plants.Find(i => i.type == FruitTypes.Carrot);
			Assert.Equal(2, tomatoes.count);
			Assert.Empty(tomatoes.components);
			Assert.Equal(0, carrots.count);
			Assert.Single(carrots.components);
			Assert.Equal(0, statistic.plantsCount);
			Assert.Equal(0, statistic.GetItemCount(7));
			Assert.Equal(new[] { "plants 0>1", "plants 1>3", "plants 3>4", "plants 4>3", "plants 3>-2", "item7 0>2", "item7 2>3", "item7 3>0" }, events.ToArray());
		}

		[Fact]
		public void PositionSaverCarriesDecorToTheNextLevel()
		{
			ProfileProgress progress = Fresh().profileProgress;
			progress.StartLevel(RoofTypes.American_1, LevelTypes.Level_1);
			PositionSaver saver = progress.roofProgress.progressData.positionSaver;
			Decor bench = Add<Decor>("bench");
			bench.decorType = DecorTypes.Bench;
			bench.transform.position = new Vector3(1, 2, 3);
			Decor flamingo = Add<Decor>("flamingo");
			flamingo.decorType = DecorTypes.Flamingo;
			flamingo.prefabName = "flamingo.prefab";
			flamingo.transform.position = new Vector3(4, 5, 6);

			// The bench and flamingo positions are saved. Both objects are then destroyed, and a
			// new bench of the same type stands in the next level.
			saver.Save();
			UnityEngine.Object.DestroyImmediate(bench.gameObject);
			UnityEngine.Object.DestroyImmediate(flamingo.gameObject);
			Decor nextBench = Add<Decor>("bench");
			nextBench.decorType = DecorTypes.Bench;
			GameObject roof = new GameObject("roof");
			// Loading places objects under the GUI dispatcher's roof, so canLoadPositions, the GUI
			// manager and its roof are set up first.
			GameService.instance.canLoadPositions = true;
			GuiService.instance.guiManager = Add<GuiManager>("gui");
			GuiService.instance.guiManager.guiDispatcher = Add<GuiDispatcher>("dispatcher");
			GuiService.instance.guiManager.guiDispatcher.roof = roof;

			// The existing bench takes the saved position. The flamingo has no match, so it is
			// instantiated from prefabName under the roof as "flamingo.prefab(Clone)".
			saver.Load();

			Assert.True(saver.loaded);
			Assert.Equal(new Vector3(1, 2, 3), nextBench.transform.position);
			Transform created = roof.transform.Find("flamingo.prefab(Clone)");
			Assert.Equal(new Vector3(4, 5, 6), created.position);
		}

		[Fact]
		public void SavedSceneComesBackWithTransformsAndComponentState()
		{
			Fresh();
			// Clearing both events keeps handlers left by other checks out of the save and load.
			SceneService.instance.onSaveScene = null;
			SceneService.instance.onLoadScene = null;
			GameService.instance.questManager = Add<QuestManager>("quests");
			GameObject prefab = Host.CreatePrefab("walker.prefab", go =>
			{
				Savable savable = go.AddComponent<Savable>();
				// Movable and QuestExecutor both point at the one Savable, so their state travels
				// in that object's memento.
				go.AddComponent<Movable>()._savable = savable;
				go.AddComponent<QuestExecutor>()._savable = savable;
			});
			GameObject root = new GameObject("scene.root");
			List<GameObject> walkers = new List<GameObject>();
			for (int i = 0; i < 2; i++)
			{
				GameObject walker = (GameObject)UnityEngine.Object.Instantiate(prefab);
				walker.transform.parent = root.transform;
				walker.transform.position = new Vector3(i + 1, 2, 3);
				walker.transform.localScale = new Vector3(2, 2, 2);
				walker.transform.rotation = Quaternion.Euler(0, 0, 90);
				walker.GetComponent<Savable>().prefabName = "walker.prefab";
				walkers.Add(walker);
			}
			// One frame lets the new walkers register with the scene before their private state is
			// set.
			Frames(1);
			// The first walker alone gets a private target and a running quest under key 5, so the
			// restored object can be told apart.
			Set(walkers[0].GetComponent<Movable>(), "_target", new Vector3(7, 8, 9));
			((Dictionary<int, BaseQuest>)typeof(QuestExecutor).GetField("_executingQuests", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(walkers[0].GetComponent<QuestExecutor>())).Add(5, null);

			Scene saved;
			using (MemoryStream file = new MemoryStream())
			{
				// The scene goes through a real BinaryFormatter round trip, so only serialized
				// state survives.
				new BinaryFormatter().Serialize(file, SceneService.instance.scene);
				file.Position = 0;
				saved = (Scene)new BinaryFormatter().Deserialize(file);
			}
			// The memento is found by uid before the walkers are destroyed, while the uid can
			// still be read.
			Memento first = saved.mementos.Find(x => x.uid == walkers[0].GetComponent<Savable>().uid);
			walkers.ForEach(UnityEngine.Object.DestroyImmediate);
			SceneService.instance.root = root;
			SceneService.instance.LoadScene(saved);
			Frames(1);

			Assert.Equal(2, root.transform.childCount);
			Savable restored = SceneService.instance.ResolveLink<Savable>(first.uid);
			Assert.Equal(new Vector3(1, 2, 3), restored.transform.position);
			Assert.Equal(new Vector3(2, 2, 2), restored.transform.localScale);
			Assert.Equal(90f, restored.transform.eulerAngles.z, 3);
			Assert.True(restored.gameObject.activeSelf);
			// Component state is applied by calling OnLoadScene with the memento, after which the
			// private target and the quest key 5 come back.
			restored.GetComponent<Movable>().OnLoadScene(first);
			restored.GetComponent<QuestExecutor>().OnLoadScene(first);
			Assert.Equal(new Vector3(7, 8, 9), (Vector3)typeof(Movable).GetField("_target", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(restored.GetComponent<Movable>()));
			Assert.Equal(new[] { 5 }, ((Dictionary<int, BaseQuest>)typeof(QuestExecutor).GetField("_executingQuests", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(restored.GetComponent<QuestExecutor>())).Keys);
		}

		[Fact]
		public void SavingASceneWithATopLevelObjectGivesItNoParent()
		{
			SceneService.instance.onSaveScene = null;
			SceneService.instance.onLoadScene = null;
			Savable crate = Add<Savable>("crate");
			// The crate is given a parent uid, but reading the scene must reset it to ROOT_UID,
			// because the crate is a top-level object.
			crate.parent = 3;

			Assert.Single(SceneService.instance.scene.mementos);
			Assert.Equal(Savable.ROOT_UID, crate.parent);
		}

		#endregion

		#region Options

		/// <summary>
		/// The options window of the main menu: two sliders and the full-screen checkbox sending their
		/// messages to NGUIOptionsController.
		/// </summary>
		private static Menu Options(out UISlider music, out UISlider sound, out UICheckbox fullScreen)
		{
			Add<WindowScript>("window");
			Menu m = new Menu();
			// NGUIOptionsController lives on the options panel. The sliders and the checkbox send
			// it messages by function name.
			NGUIOptionsController options = m.optionsPanel.AddComponent<NGUIOptionsController>();
			music = Child("music", m.optionsPanel).AddComponent<UISlider>();
			sound = Child("sound", m.optionsPanel).AddComponent<UISlider>();
			fullScreen = Child("fullscreen", m.optionsPanel).AddComponent<UICheckbox>();
			music.eventReceiver = sound.eventReceiver = fullScreen.eventReceiver = m.optionsPanel;
			music.functionName = "OnMusicVolumeChanged";
			sound.functionName = "OnSoundVolumeChanged";
			fullScreen.functionName = "OnFullScreenChanged";
			// These are name and value pairs, set two at a time as in Menu. controller points at
			// the menu root.
			object[] fields = { "isMainMenu", true, "uiSliderMusic", music, "uiSliderSound", sound, "controller", m.root, "uiCbFullScreen", fullScreen };
			for (int i = 0; i < fields.Length; i += 2)
				Set(options, (string)fields[i], fields[i + 1]);
			// OnOptionsTapped on the menu root opens the options panel, which reads the current
			// profile's options.
			UICamera.Deliver(m.root, "OnOptionsTapped");
			return m;
		}

		[Fact]
		public void OptionsShowTheProfileAndCancelUndoesTheVolumes()
		{
			AudioOptions audio = Fresh().options.audioOptions;
			audio.musicVolume = 0.4f;
			audio.soundVolume = 0.6f;
			int audioEvents = 0;
			GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Options_Audio] += t => audioEvents++;
			UISlider music, sound;
			UICheckbox fullScreen;
			Menu m = Options(out music, out sound, out fullScreen);

			Assert.True(m.optionsPanel.activeSelf);
			Assert.Equal(0.4f, music.sliderValue);
			Assert.Equal(0.6f, sound.sliderValue);
			Assert.True(fullScreen.isChecked);

			// The count is reset after opening, so only the two slider changes are counted.
			audioEvents = 0;
			music.sliderValue = 0.9f;
			// Changes apply at once. A sound volume of 0 turns sound off, and Cancel restores 0.4,
			// 0.6 and sound on.
			sound.sliderValue = 0f;
			Assert.Equal(0.9f, audio.musicVolume);
			Assert.False(audio.sound);
			Assert.Equal(2, audioEvents);

			UICamera.Deliver(m.optionsPanel, "OnCancelPressed");
			Assert.False(m.optionsPanel.activeSelf);
			Assert.Equal(0.4f, audio.musicVolume);
			Assert.Equal(0.6f, audio.soundVolume);
			Assert.True(audio.sound);
		}

		[Fact]
		public void OptionsOkKeepsTheChanges()
		{
			AudioOptions audio = Fresh().options.audioOptions;
			UISlider music, sound;
			UICheckbox fullScreen;
			Menu m = Options(out music, out sound, out fullScreen);
			music.sliderValue = 0.25f;
			UICamera.Deliver(m.optionsPanel, "OnOkPressed");
			Assert.False(m.optionsPanel.activeSelf);

			// Reopening after OK and cancelling keeps 0.25, so Cancel only undoes changes made
			// since the window last opened.
			UICamera.Deliver(m.root, "OnOptionsTapped");
			UICamera.Deliver(m.optionsPanel, "OnCancelPressed");
			Assert.Equal(0.25f, audio.musicVolume);
		}

		[Fact]
		public void MusicSliderToZeroStopsTheMusicAndBackPlaysItAtTheNewVolume()
		{
			Fresh();
			SoundManager sm = MediaTests.Sound();
			UISlider music, sound;
			UICheckbox fullScreen;
			Options(out music, out sound, out fullScreen);

			// A music volume of 0 stops the music, and raising it to 0.5 plays it again at volume
			// 0.5.
			music.sliderValue = 0f;
			Assert.False(sm.audioSources.srcGameMusic.isPlaying);
			music.sliderValue = 0.5f;
			Assert.True(sm.audioSources.srcGameMusic.isPlaying);
			Assert.Equal(0.5f, sm.audioSources.srcGameMusic.volume);
		}

		[Fact]
		public void FullScreenCheckboxSwitchesTheWindowAndTooLargeWindowsStayFullScreen()
		{
			VideoOptions video = Fresh().options.videoOptions;
			int videoEvents = 0;
			GameService.instance.gameProgress.eventDispatcher[ProfileDataTypes_.Options_Video] += t => videoEvents++;
			UISlider music, sound;
			UICheckbox fullScreen;
			Options(out music, out sound, out fullScreen);

			// Unchecking switches to a 1024 by 768 window. Checking again returns to full screen
			// at 1920 wide, and each change fires one video event.
			fullScreen.isChecked = false;
			Assert.False(Screen.fullScreen);
			Assert.Equal(1024, Screen.width);
			Assert.Equal(768, Screen.height);
			fullScreen.isChecked = true;
			Assert.True(Screen.fullScreen);
			Assert.Equal(1920, Screen.width);
			Assert.Equal(2, videoEvents);

			// A window wider than the screen is refused. Full screen stays on, the checkbox is
			// re-checked, and the full-screen-only label appears.
			video.windowWidth = 2560;
			fullScreen.isChecked = false;
			Assert.True(Screen.fullScreen);
			Assert.True(video.fullScreen);
			Assert.True(fullScreen.isChecked);
			Assert.NotNull(GameObject.Find("ui.OnlyFullScreenModeLabel(Clone)"));
		}

		/// <summary>
		/// The width is kept and the height follows the aspect: 1280 × 3 / 4 = 960, and 1920 × 9 /
		/// 16 = 1080. The 768 by 1024 client gets 1024.
		/// </summary>
		[Theory]
		[InlineData(1280, 1024, 960)]
		[InlineData(1920, 1080, 1080)]
		[InlineData(768, 1024, 1024)]
		public void FullScreenSizeFollowsTheNearestStandardAspect(int width, int height, int fullScreenHeight)
		{
			VideoOptions video = new VideoOptions();
			Set(video, "_clientWidth", width);
			Set(video, "_clientHeight", height);
			Assert.Equal(width, video.fullscreenWidth);
			Assert.Equal(fullScreenHeight, video.fullscreenHeight);
		}

		[Fact]
		public void OlderOptionsWindowShowsTheProfileAndWritesWhatItsControlsChange()
		{
			Options options = Fresh().options;
			options.audioOptions.musicVolume = 0.4f;
			GameObject window = new GameObject("options.old");
			window.SetActive(false);
			OptionsController controller = window.AddComponent<OptionsController>();
			controller.music = Child("music", window).AddComponent<UISlider>();
			controller.sound = Child("sound", window).AddComponent<UISlider>();
			controller.fullScreen = Child("fullscreen", window).AddComponent<UICheckbox>();
			controller.music.functionName = "OnMusicVolumeChange";
			controller.sound.functionName = "OnSoundVolumeChange";
			controller.fullScreen.functionName = "OnFullscreenCheckedChanged";
			// The older window uses its own message names. Its controls write straight into the
			// profile's options, and full screen also changes Screen.
			controller.music.eventReceiver = controller.sound.eventReceiver = controller.fullScreen.eventReceiver = window;
			window.SetActive(true);
			Frames(1);
			Assert.Equal(0.4f, controller.music.sliderValue);

			controller.music.sliderValue = 0f;
			controller.sound.sliderValue = 0.5f;
			controller.fullScreen.isChecked = false;

			Assert.False(options.audioOptions.music);
			Assert.Equal(0.5f, options.audioOptions.soundVolume);
			Assert.False(options.videoOptions.fullScreen);
			Assert.False(Screen.fullScreen);
		}

		[Fact]
		public void FirstApplyTogglesFullScreenAndBackOverThreeFrames()
		{
			Fresh().options.videoOptions.fullScreen = true;
			GameWorkflow workflow = Add<GameWorkflow>("first.apply");
			// The workflow is disabled so its own updates do not run. Only FirstApply's effects
			// are observed.
			workflow.enabled = false;

			// FirstApply drops full screen at once, keeps it off for two frames, and restores it
			// by the fourth, leaving the saved option true.
			workflow.FirstApply();
			Assert.False(Screen.fullScreen);
			Frames(2);
			Assert.False(Screen.fullScreen);
			Frames(2);
			Assert.True(Screen.fullScreen);
			Assert.True(GameService.instance.gameProgress.profile.options.videoOptions.fullScreen);
		}

		[Theory]
		[InlineData(Languages.Russian, "rus", "Ivan")]
		[InlineData(Languages.English, "eng", "John")]
		public void LanguageChangerSetsTheLanguageThatSpritesAndNamesFollow(Languages language, string spriteName, string name)
		{
			Languages before = LocalizationModel.lang;
			// The language and the cheat flag are static, so they are captured here and restored
			// in finally for the checks that follow.
			bool cheats = GameService.enableCheats;
			try
			{
				GameObject scene = new GameObject("scene");
				scene.SetActive(false);
				LanguageChanger changer = scene.AddComponent<LanguageChanger>();
				changer.language = language;
				changer.withCheats = false;
				UISprite sprite = Child("logo", scene).AddComponent<UISprite>();
				// The localizer types are looked up by name in the game's assembly and added by
				// type.
				Component image = sprite.gameObject.AddComponent(typeof(LanguageChanger).Assembly.GetType("ImageLocalizer"));
				UILabel first = Label("first.name", scene);
				Component firstName = first.gameObject.AddComponent(typeof(LanguageChanger).Assembly.GetType("FirstNameLocalizer"));
				// These are triples of component, field name and value, so the loop below steps by
				// three.
				object[] fields = { image, "sprite", sprite, image, "engName", "eng", image, "rusName", "rus", firstName, "engName", "John", firstName, "rusName", "Ivan" };
				for (int i = 0; i < fields.Length; i += 3)
					Set(fields[i], (string)fields[i + 1], fields[i + 2]);
				// All three components start together once every field is set. With withCheats
				// false, the changer turns cheats off.
				scene.SetActive(true);

				Assert.Equal(language, LocalizationModel.lang);
				Assert.False(GameService.enableCheats);
				Assert.Equal(spriteName, sprite.spriteName);
				Assert.Equal(name, first.text);
			}
			finally
			{
				LocalizationModel.lang = before;
				GameService.enableCheats = cheats;
			}
		}

		#endregion
	}

	internal static class ArrayOrder
	{
		/// <summary>
		/// Sorts in place with the ordinal comparer, so the order does not depend on culture. It
		/// returns the same array, which allows comparison with an expected array.
		/// </summary>
		public static string[] Sorted(this string[] items)
		{
			Array.Sort(items, StringComparer.Ordinal);
			return items;
		}
	}
}
