/*
 * Exercises the game's media components, briefs, cartoons, comics, sound, localization, effects,
 * animation and camera, by building them on fresh objects, setting their fields, running the frame
 * loop with Frames and sending UI messages through UICamera. Shared helpers build the sound
 * manager, brief prefabs, the effect manager with its two counters, and strings tables registered
 * with Host, so each test only states its own steps. GameService.instance.mode is the switch that
 * many tests flip to check that sounds, particles, sprites and clips pause outside their modes and
 * resume in them. Disposal fails any test during which Host recorded an exception.
 */
using System;
using System.IO;
using System.Linq;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Briefs, cartoons and comics, sound, localization, effects, animation and camera, each run the
	/// way its scene holds it: the game's components on new objects, the fields the scene sets, the
	/// frame loop, and the UI message or call the player's click makes.
	/// </summary>
	public class MediaTests : GameTest
	{
		#region Helpers

		/// <summary>
		/// The exceptions Host recorded are copied first and asserted only after base.Dispose, so
		/// the shared cleanup still runs when this assertion fails, and an exception thrown inside
		/// a component fails the test even if no assertion caught it.
		/// </summary>
		public override void Dispose()
		{
			Exception[] thrown = Host.exceptions.ToArray();
			base.Dispose();
			Assert.Empty(thrown);
		}

		/// <summary>
		/// Shortcut to the current profile's audio options. The sound tests write to it and expect
		/// the sound manager to pick up each change without any further call.
		/// </summary>
		private static AudioOptions Audio
		{
			get { return GameService.instance.gameProgress.profile.options.audioOptions; }
		}

		/// <summary>The sound manager as the config prefab holds it, after its clips have loaded.</summary>
		internal static SoundManager Sound()
		{
			// Every sound test starts from the same state: mode None, sound and music on, both
			// volumes at 0.7. Tests that need Play or another mode set it afterwards.
			GameService.instance.mode = GameModes.None;
			Audio.sound = true;
			Audio.music = true;
			Audio.isMusicEnable = true;
			Audio.soundVolume = 0.7f;
			Audio.musicVolume = 0.7f;
			// The manager is added only after the options are set. The tests that follow assume
			// its clips are usable once the 80 frames have run.
			SoundManager sm = Add<SoundManager>("sound");
			Frames(80);
			return sm;
		}

		private static AnimationClip Clip(string name, float length)
		{
			// A bare clip whose name and length the tests set directly. Callers compare animation
			// times against this length.
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = length;
			return clip;
		}

		private static Animation Animated(GameObject go, string clip, float length)
		{
			// The given clip becomes the default clip. Tests later reach its state by clip name,
			// as in animation["tutorialComixLift"].
			Animation animation = go.AddComponent<Animation>();
			animation.clip = Clip(clip, length);
			return animation;
		}

		/// <summary>The workflow object, kept from running its start-up (only its brief part is used).</summary>
		private static GameWorkflow Workflow()
		{
			// Tests drive the disabled workflow only through PlayBrief, skipBriefStep and
			// isBriefPlaying.
			GameWorkflow workflow = Add<GameWorkflow>("workflow");
			workflow.enabled = false;
			return workflow;
		}

		/// <summary>A brief prefab: a panel with the comic's clip, its click controller and one waiting tween.</summary>
		private static void BriefPrefab(string name, string clip, float length)
		{
			// Each instance spawned from this prefab is named name + "(Clone)", and the brief
			// tests find it under that name with GameObject.Find.
			Host.CreatePrefab(name, go =>
			{
				go.AddComponent<UIPanel>();
				Animated(go, clip, length);
				go.AddComponent<BriefController>();
				// The waiter tween lasts exactly as long as the clip. The click tests expect a
				// jump forward in the clip to shorten the workflow's wait as well.
				TweenScale wait = go.AddComponent<TweenScale>();
				wait.isWaiter = true;
				wait.duration = length;
			});
		}

		/// <summary>A scene object whose component gets its fields before it wakes, as a scene's does.</summary>
		private static T Scene<T>(string name, Action<T> fields) where T : Component
		{
			// Deactivating the object before AddComponent delays Awake until SetActive(true). The
			// callback's fields are therefore in place when the component wakes, as serialized
			// scene fields are. Added to an active object, the component would wake with its
			// defaults.
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T component = go.AddComponent<T>();
			fields(component);
			go.SetActive(true);
			return component;
		}

		/// <summary>A strings table for the current language, registered under the name the model loads.</summary>
		private static void StringsTable(string name, string xml)
		{
			// The XML is written to the Resources folder beside the test binaries under a
			// media-test- prefix, loaded back as a TextAsset and registered under the bare name.
			// The model finds it by the name it asks for, while the file on disk stays distinct.
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			File.WriteAllText(Path.Combine(folder, "media-test-" + name + ".xml"), xml);
			Host.RegisterAsset(name, Resources.Load("media-test-" + name, typeof(TextAsset)));
		}

		/// <summary>
		/// The effect manager with a flying money and a flying crystals effect, and a particle effect
		/// for pops, and the money and crystals counters the scene's labels register.
		/// </summary>
		private static EffectManager Effects(out ProfileData money, out ProfileData crystals)
		{
			// Resetting the reusable-object service first keeps instances left over from an
			// earlier test out of this one.
			ReusableObjectService.instance.Reset();
			// Both flying effects share one prefab shape: movement components, the up and down
			// clips, and a change effect whose value label and icon are child objects.
			foreach (string name in new[] { "effect.money.movable", "effect.crystals.movable" })
			{
				Host.CreatePrefab(name, go =>
				{
					go.AddComponent<Movable>();
					go.AddComponent<MovementController>();
					Animation clips = go.AddComponent<Animation>();
					// Both clips last 1 s. The flight test expects PlayMovableChangeEffect to
					// return a duration of 1.
					clips.AddClip(Clip("money.changed.up", 1f), "money.changed.up");
					clips.AddClip(Clip("money.changed.down", 1f), "money.changed.down");
					MoneyChangeEffect change = go.AddComponent<MoneyChangeEffect>();
					change.labelValue = new GameObject("value").AddComponent<UILabel>();
					change.labelValue.transform.parent = go.transform;
					change.spriteIcon = new GameObject("icon").AddComponent<UISprite>();
					change.spriteIcon.transform.parent = go.transform;
				});
			}
			// One 2-second particle prefab serves two descriptors below, PlantReady and
			// FireworksGreen, and neither is given a family.
			Host.CreatePrefab("effect.particles", go => go.AddComponent<ParticleSystem>().duration = 2f);
			// Scene sets the descriptors before the manager wakes.
			EffectManager manager = Scene<EffectManager>("effects", m => m.effects = new[]
			{
				new EffectDescriptor { prefabName = "effect.money.movable", effectType = EffectTypes.MoneyMovable, effectFamily = EffectFamilyTypes.Movable },
				new EffectDescriptor { prefabName = "effect.crystals.movable", effectType = EffectTypes.CrystalsMovable, effectFamily = EffectFamilyTypes.Movable },
				new EffectDescriptor { prefabName = "effect.particles", effectType = EffectTypes.PlantReady },
				new EffectDescriptor { prefabName = "effect.particles", effectType = EffectTypes.FireworksGreen },
			});
			// The counters sit on opposite sides, money at x 300 and crystals at x -300. The
			// flight test can then tell from the sign of x which counter an effect reached.
			money = Scene<ProfileData>("money", d => d.type = ProfileDataTypes.ProfileMoney);
			money.transform.position = new Vector3(300f, 200f, 0f);
			crystals = Scene<ProfileData>("crystals", d => d.type = ProfileDataTypes.ProfileStars);
			crystals.transform.position = new Vector3(-300f, 200f, 0f);
			// One frame lets the new components run their start-up before the caller uses them.
			Frames(1);
			return manager;
		}

		#endregion

		#region Briefs, cartoons and comics

		[Fact]
		public void BriefSetUpForTheDiaryPlaysWhenTheDiaryCloses()
		{
			GameWorkflow workflow = Workflow();
			BriefPrefab("brief.lift.prefab", "tutorialComixLift", 10f);
			// The descriptor is timed to OnDiaryCloseAtStart. Setup only arms it, and nothing is
			// expected to play until the diary event below fires.
			BriefDescriptor descriptor = new BriefDescriptor { type = BriefTypes.Lift, time = TimelineTypes.OnDiaryCloseAtStart };

			descriptor.brief.Setup();
			// Fires the Diary UI event with false flags. Thirty frames later the lift brief and
			// its clip are expected to be playing.
			GameService.instance.gameProgress.eventDispatcher.FireEvent(UITypes.Diary, false, false);
			Frames(30);

			Assert.True(workflow.isBriefPlaying);
			Assert.True(GameObject.Find("brief.lift.prefab(Clone)").animation.isPlaying);
			// The test expects the workflow to have ended the 10-second brief within these 300
			// further frames.
			Frames(300);
			Assert.False(workflow.isBriefPlaying);
		}

		[Fact]
		public void ClickingAheadInABriefShortensTheWorkflowsWait()
		{
			GameWorkflow workflow = Workflow();
			BriefPrefab("brief.lift.prefab", "tutorialComixLift", 10f);
			workflow.PlayBrief(new BriefDescriptor { type = BriefTypes.Lift }.brief);
			Frames(30);
			GameObject brief = GameObject.Find("brief.lift.prefab(Clone)");

			// A click on the lift comic is expected to jump it to 4.2 s, its next stop, rather
			// than end it.
			UICamera.Click(brief);

			Assert.Equal(4.2f, brief.animation["tutorialComixLift"].time, 3);
			// The wait shrinks with the jump: 195 frames now end the brief, fewer than the 300 the
			// diary test allows for the full clip.
			Frames(195);
			Assert.False(workflow.isBriefPlaying);
		}

		[Fact]
		public void ClickingABriefWithoutStopsSkipsIt()
		{
			GameWorkflow workflow = Workflow();
			BriefPrefab("brief.soil.prefab", "tutorialSoil", 10f);
			workflow.PlayBrief(new BriefDescriptor { type = BriefTypes.Soil }.brief);
			Frames(30);

			// The soil comic has no stops, so a single click is expected to end the brief within
			// two frames.
			UICamera.Click(GameObject.Find("brief.soil.prefab(Clone)"));
			Frames(2);

			Assert.False(workflow.isBriefPlaying);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ASkippedBriefOrTheExitMenuDoesNotCutShortLaterBriefs(bool exitMenu)
		{
			GameWorkflow workflow = Workflow();
			BriefPrefab("brief.lift.prefab", "tutorialComixLift", 10f);
			// Two ways of cutting a brief short are tried: setting skipBriefStep, as the exit menu
			// does, or clicking a playing brief four times. Either way, the next brief must still
			// play.
			if (exitMenu)
			{
				workflow.skipBriefStep = true;
			}
			else
			{
				workflow.PlayBrief(new BriefDescriptor { type = BriefTypes.Lift }.brief);
				Frames(2);
				GameObject first = GameObject.Find("brief.lift.prefab(Clone)");
				// Four clicks run past every stop of the lift comic, so the first brief is
				// expected to have ended.
				for (int i = 0; i < 4; i++)
				{
					UICamera.Click(first);
				}
				Frames(2);
				Assert.False(workflow.isBriefPlaying);
			}

			// The later brief must still be playing after 60 frames. Neither the leftover skip
			// flag nor the earlier clicks may shorten its wait.
			workflow.PlayBrief(new BriefDescriptor { type = BriefTypes.Lift }.brief);
			Frames(60);

			Assert.True(workflow.isBriefPlaying);
		}

		[Fact]
		public void CartoonPlaysItsComicsPausesForTheExitDialogAndSkips()
		{
			// Two 4-second comic prefabs. The cartoon's steps name them through CartoonStepTypes
			// and give each a 1-second wait.
			Host.CreatePrefab("comics.1.1", go => Animated(go, "Cartoon1.1", 4f));
			Host.CreatePrefab("comics.1.2", go => Animated(go, "Cartoon1.2", 4f));
			Workflow();
			CartoonManager cartoon = new GameObject("cartoon").AddComponent<CartoonManager>();
			cartoon.steps = new System.Collections.Generic.List<CartoonStep>
			{
				new CartoonStep { stepType = CartoonStepTypes.Comics_1_1, waitingTimeInSeconds = 1f },
				new CartoonStep { stepType = CartoonStepTypes.Comics_1_2, waitingTimeInSeconds = 1f },
			};
			GameObject dialogObject = new GameObject("cartoon.exit");
			UIPanel panel = new GameObject("panel").AddComponent<UIPanel>();
			CartoonExitDialogController dialog = dialogObject.AddComponent<CartoonExitDialogController>();
			// Set fills private fields that a scene would serialize. The dialog needs both its
			// panel and the cartoon manager.
			Set(dialog, "panel", panel);
			Set(dialog, "cartoonManager", cartoon);
			Frames(30);
			GameObject first = GameObject.Find("comics.1.1(Clone)");
			Assert.True(first.animation.isPlaying);

			// Exit is expected to open the exit dialog's panel and keep the first comic paused,
			// even 300 frames later.
			GameService.instance.gameWorkflow.Exit();
			Frames(300);
			Assert.True(panel.gameObject.activeSelf);
			Assert.False(first.animation.isPlaying);
			// Answering No resumes the comic. A time past 0.9 s shows it continued from where it
			// paused instead of restarting at zero.
			UICamera.Deliver(dialogObject, "No");
			Frames(2);
			Assert.True(first.animation.isPlaying);
			Assert.True(first.animation["Cartoon1.1"].time > 0.9f);

			// OnSkip is expected to destroy the current comic and start the next within two
			// frames. Once the last comic has run out, the cartoon object itself is expected to be
			// gone.
			cartoon.OnSkip();
			Frames(2);
			Assert.Null(GameObject.Find("comics.1.1(Clone)"));
			Assert.True(GameObject.Find("comics.1.2(Clone)").animation.isPlaying);
			Frames(160);
			Assert.Null(GameObject.Find("cartoon"));

			// The dialog still answers after the cartoon is gone, and Yes is expected to ask the
			// host to quit.
			UICamera.Deliver(dialogObject, "Yes");
			Assert.True(Host.quitRequested);
		}

		[Fact]
		public void ComicsPagesTurnOnNextOrByThemselvesAndFinishPastTheLast()
		{
			ComicsManager comics = Add<ComicsManager>("comics");
			comics.pages = new[] { new GameObject("page.0"), new GameObject("page.1"), new GameObject("page.2") };
			bool finished = false;
			// Pages 0 to 2 are shown starting with page 0. The callback should run only on a turn
			// past page 2.
			comics.ShowComics(0, 2, () => finished = true);
			Assert.Equal(new[] { true, false, false }, comics.pages.Select(p => p.activeSelf));

			// OnNext turns one page. The following turn is expected to happen by itself within 100
			// frames, and an OnNext on the last page finishes and hides all three pages.
			UICamera.Deliver(comics.gameObject, "OnNext");
			Assert.Equal(new[] { false, true, false }, comics.pages.Select(p => p.activeSelf));
			Frames(100);
			Assert.Equal(new[] { false, false, true }, comics.pages.Select(p => p.activeSelf));
			UICamera.Deliver(comics.gameObject, "OnNext");

			Assert.True(finished);
			Assert.All(comics.pages, p => Assert.False(p.activeSelf));
		}

		#endregion

		#region Sound

		[Fact]
		public void SoundManagerLoadsItsClipsAndActionSoundsAndPlaysGameMusicInLevels()
		{
			SoundManager sm = Sound();
			// DontDestroyOnLoad keeps the manager alive across the level load below, so its music
			// source can be checked after the scene changes.
			UnityEngine.Object.DontDestroyOnLoad(sm.gameObject);

			sm.PlayClip(SoundTypes.ButtonClicked);

			// srcEvents records the one-shot clips it played. The clicked sound is expected last,
			// and its name matches its SoundTypes value.
			Assert.Equal("ButtonClicked", sm.audioSources.srcEvents.oneShots.Last().name);
			// A UseTool action with Seed maps to the planting sound.
			Assert.Equal(SoundTypes.PlantingPlant, sm.GetSoundByAction(new AvailableAction(ActionTypes.UseTool, ToolTypes.Seed, ToolTypes.None)));
			// Before any level is loaded, the music source is expected to be playing the preloader
			// music.
			Assert.Equal("PreloaderMusic", sm.audioSources.srcGameMusic.clip.name);
			Assert.True(sm.audioSources.srcGameMusic.isPlaying);

			// Opening the first scene and then loading Level_2 is expected to switch the music
			// clip to GameMusic one frame later.
			Program.OpenFirstScene();
			Application.LoadLevel(Program.LevelScene(LevelTypes.Level_2));
			Frames(1);
			Assert.Equal("GameMusic", sm.audioSources.srcGameMusic.clip.name);
		}

		[Fact]
		public void AudioOptionsReachTheSoundManagerAtOnce()
		{
			SoundManager sm = Sound();

			// No frames pass between the option change and the asserts, so the manager must apply
			// volumes at once. Sound volume drives both the action and event sources, and music
			// volume drives the music source.
			Audio.soundVolume = 0.25f;
			Audio.musicVolume = 0.5f;

			Assert.Equal(0.25f, sm.audioSources.srcActions.volume);
			Assert.Equal(0.25f, sm.audioSources.srcEvents.volume);
			Assert.Equal(0.5f, sm.audioSources.srcGameMusic.volume);
			Audio.isMusicEnable = false;
			Assert.False(sm.audioSources.srcGameMusic.isPlaying);
		}

		[Fact]
		public void SoundsPauseOutsidePlayAndResumeInIt()
		{
			SoundManager sm = Sound();
			// A looping action sound started in Play is expected to stop playing in Shop and play
			// again on return to Play, with no frames in between.
			GameService.instance.mode = GameModes.Play;
			sm.PlayClipLoop(SoundTypes.WateringPlant, true);

			GameService.instance.mode = GameModes.Shop;
			Assert.False(sm.audioSources.srcActions.isPlaying);
			GameService.instance.mode = GameModes.Play;
			Assert.True(sm.audioSources.srcActions.isPlaying);
		}

		/// <summary>
		/// OnClick plays on a click, and OnMouseOver plays on a hover of true. OnMouseOut stays
		/// silent on a hover of true, and a click trigger stays silent on a hover. The null
		/// argument goes with OnClick.
		/// </summary>
		[Theory]
		[InlineData(UIButtonMessage.Trigger.OnClick, "OnClick", null, true)]
		[InlineData(UIButtonMessage.Trigger.OnMouseOver, "OnHover", true, true)]
		[InlineData(UIButtonMessage.Trigger.OnMouseOut, "OnHover", true, false)]
		[InlineData(UIButtonMessage.Trigger.OnClick, "OnHover", false, false)]
		public void ColliderSoundPlaysOnItsTriggerOnly(UIButtonMessage.Trigger trigger, string message, object arg, bool plays)
		{
			SoundManager sm = Sound();
			ColliderSound button = Add<ColliderSound>("button");
			button.soundType = SoundTypes.ButtonHovered;
			button.trigger = trigger;

			UICamera.Deliver(button.gameObject, message, arg);

			// A count of exactly 0 or 1 also checks that one delivery plays the sound at most
			// once.
			Assert.Equal(plays ? 1 : 0, sm.audioSources.srcEvents.oneShots.Count);
		}

		#endregion

		#region Localization

		[Fact]
		public void LocalizersTranslateFromTheLanguagesTableOrKeepTheSourceText()
		{
			LocalizationModel.lang = Languages.English;
			// The English table maps Level to a translation and gives Lift an empty one.
			StringsTable("strings_eng", "<strings><s><text>Level</text><translation>Roof level</translation></s><s><text>Lift</text><translation></translation></s></strings>");
			UILocalizer label = Add<UILabel>("title").gameObject.AddComponent<UILocalizer>();
			// Before a LocalizationManager with a model exists, the localizer is expected to
			// return the source text unchanged.
			Assert.Equal("Level", label.Translate("Level"));

			LocalizationManager manager = Add<LocalizationManager>("localization");
			manager._model = new LocalizationModel();

			// A trailing carriage return is expected to be ignored, so "Level\r" finds the Level
			// entry. An empty translation keeps the source text, and a key the Game repository
			// lacks comes back as it was.
			Assert.Equal("Roof level", label.Translate("Level\r"));
			Assert.Equal("Lift", label.Translate("Lift"));
			Assert.Equal("Shop", manager.Translate(LocalizationRepositoryTypes.Game, "Shop"));
		}

		[Fact]
		public void KeyDialogAsksForTheKeyAndNamesItsQuestInRussian()
		{
			// LocalizationModel.lang is static. It is set to Russian for the dialog's setup and
			// put back to English afterwards, so later tests read the default language.
			LocalizationModel.lang = Languages.Russian;
			Add<LocalizationManager>("localization")._model = new LocalizationModel();
			Add<SpecialSymbols>("symbols");
			QuestDescriptor quest = Add<QuestDescriptor>("quest");
			// The quest's private data gets only a title, which the statement embeds untranslated.
			Set(quest, "_data", new QuestDescriptorData { title = "Tomatoes" });

			// Price, currency and quest are in place before the dialog wakes. Its first text is
			// the buy question with the price 35 followed by the currency marker the test expects.
			BuyKeyDialogDefinition key = Scene<BuyKeyDialogDefinition>("lock", d => { d.price = 35f; d.currencyType = CurrencyTypes.Crystals; d.questDescriptor = quest; });
			string question = key.text;
			// The quest statement replaces the question and names the quest title.
			key.SetupCompleteQuestStatement();
			LocalizationModel.lang = Languages.English;

			Assert.Equal("Купить ключ за 35$crst$?", question);
			Assert.Equal("Выполните задание Tomatoes, чтобы получить ключ.", key.text);
		}

		[Fact]
		public void SceneLocalizersAreAddedOncePerObject()
		{
			// Three cases: a plain label, a label that already carries a BaseLocalizer, and a
			// quest descriptor.
			UILabel label = Add<UILabel>("title");
			label.text = "Shop";
			UILabel named = Add<UILabel>("name");
			named.gameObject.AddComponent<BaseLocalizer>();
			QuestDescriptor quest = Add<QuestDescriptor>("quest");
			LocalizationManager manager = Add<LocalizationManager>("localization");

			// Calling setup twice checks that a repeat adds nothing. Each object ends with exactly
			// one localizer: the plain label's holds its current text, the existing one stays a
			// BaseLocalizer, and the quest gets a QuestDescriptorLocalizer.
			manager.SetupSceneLocalizers();
			manager.SetupSceneLocalizers();

			Assert.Equal(new[] { "Shop" }, label.GetComponents<BaseLocalizer>().Single().texts);
			Assert.IsType<BaseLocalizer>(named.GetComponents<BaseLocalizer>().Single());
			Assert.IsType<QuestDescriptorLocalizer>(quest.GetComponents<BaseLocalizer>().Single());
		}

		#endregion

		#region Effects, animation and camera

		[Theory]
		[InlineData(CurrencyTypes.Money)]
		[InlineData(CurrencyTypes.Crystals)]
		public void MovableChangeFliesToItsOwnCounterAndAddsToIt(CurrencyTypes currency)
		{
			ProfileData money, crystals;
			EffectManager manager = Effects(out money, out crystals);
			// Both counters are read before the flight, so the test can check that only the target
			// grew, and by exactly 25.
			float moneyBefore = money.viewValue, crystalsBefore = crystals.viewValue;
			ProfileData target = currency == CurrencyTypes.Money ? money : crystals;

			// The call is expected to return 1 and to freeze the target counter until the effect
			// arrives.
			float duration = manager.PlayMovableChangeEffect(25, currency, false, null, null);
			Assert.Equal(1f, duration);
			Assert.True(target.freeze);
			Frames(20);
			GameObject flying = GameObject.Find(currency == CurrencyTypes.Money ? "effect.money.movable(Clone)" : "effect.crystals.movable(Clone)");
			// The flying label shows the amount with a plus sign.
			Assert.Equal("+25", flying.GetComponent<MoneyChangeEffect>().labelValue.text);
			Frames(30);

			// An x ratio near 1 shows the effect reached its own counter. The other counter sits
			// at the opposite x, so a flight to it would give a ratio near -1.
			Assert.InRange(flying.transform.position.x / target.transform.position.x, 0.95f, 1.01f);
			Assert.False(target.freeze);
			// The deltas sum to 25 and the target's delta is also 25, which means the other
			// counter did not change.
			Assert.Equal(25f, money.viewValue - moneyBefore + crystals.viewValue - crystalsBefore);
			Assert.Equal(25f, target.viewValue - (target == money ? moneyBefore : crystalsBefore));
			// Find still returns the finished effect, but it is expected to be inactive rather
			// than destroyed.
			Assert.False(flying.activeSelf);
		}

		[Fact]
		public void EffectsPlayPauseOutsidePlayAndGoBackToThePool()
		{
			ProfileData money, crystals;
			EffectManager manager = Effects(out money, out crystals);
			GameService.instance.mode = GameModes.Play;
			Transform pot = new GameObject("pot").transform;

			// PlantReady is expected to spawn the particle prefab under the given transform, which
			// is why its ParticleSystem is found among pot's children.
			Assert.True(manager.PlayEffect(EffectTypes.PlantReady, pot));
			ParticleSystem particles = pot.GetComponentInChildren<ParticleSystem>();
			Assert.True(particles.isPlaying);
			Frames(10);
			// Leaving Play is expected to pause the particles, and returning to Play unpauses
			// them.
			GameService.instance.mode = GameModes.Shop;
			Assert.True(particles.isPaused);
			GameService.instance.mode = GameModes.Play;
			Assert.False(particles.isPaused);
			// After 60 more frames the 2-second system is expected to have stopped and its object
			// to be inactive again.
			Frames(60);

			Assert.False(particles.isPlaying);
			Assert.False(particles.gameObject.activeSelf);
			// A request for four fireworks with a 0.5 argument returns a list of four entries.
			Assert.Equal(4, manager.PlayFirewoksEffect(4, 0.5f).Count);
		}

		[Fact]
		public void CounterLabelCountsToItsTargetPausesAndStops()
		{
			UILabel label = Add<UILabel>("money.label");
			FromToCounterEffect counter = Scene<FromToCounterEffect>("counter", c => c.labelTarget = label);

			// Sixteen frames into the count from 0 to 100, the label is expected to be mid-way.
			// The check uses a wide range of 30 to 70 so small timing differences cannot break it.
			Assert.True(counter.StartCounter(0, 100, 1, 1f));
			Frames(16);
			Assert.InRange(int.Parse(label.text), 30, 70);
			// While the counter is paused, 30 frames leave the text unchanged. After resuming, 40
			// frames finish at 100 and clear started.
			counter.Pause();
			string held = label.text;
			Frames(30);
			Assert.Equal(held, label.text);
			counter.Resume();
			Frames(40);
			Assert.Equal("100", label.text);
			Assert.False(counter.started);

			// A slow count down from 100 to 0 is stopped after 2 frames. Stop is expected to set
			// the label to the end value 0 instead of leaving it mid-count.
			counter.StartCounter(100, 0, 1, 10f);
			Frames(2);
			counter.Stop();
			Assert.Equal("0", label.text);
		}

		[Fact]
		public void GlowFollowsHoverAndGoesOffWhenTheModeTurnsDisallowed()
		{
			GameService.instance.mode = GameModes.Play;
			GameObject pot = new GameObject("pot");
			MeshRenderer mesh = pot.AddComponent<MeshRenderer>();
			mesh.sharedMaterial = new Material(Shader.Find("Diffuse"));
			pot.AddComponent<MouseDispatcher>();
			pot.AddComponent<GlowingController>();
			Frames(1);
			// Reading material gives the renderer its own instance. The test later checks that
			// this exact object is restored.
			Material original = mesh.material;

			// A hover in Play swaps in the colorizer shader with the fixed tint expected below,
			// written as byte values over 255.
			UICamera.Deliver(pot, "OnHover", true);
			Assert.Equal("Custom/Tone Colorizer Transparent", mesh.material.shader.name);
			Color tint = mesh.material.color;
			Assert.Equal(new Color(242f / 255f, 217f / 255f, 122f / 255f, 120f / 255f), tint);
			// Switching to Shop before the hover ends must still restore the original material. A
			// hover on and then off in Play must also restore it.
			GameService.instance.mode = GameModes.Shop;
			UICamera.Deliver(pot, "OnHover", false);

			Assert.Same(original, mesh.material);
			GameService.instance.mode = GameModes.Play;
			UICamera.Deliver(pot, "OnHover", true);
			UICamera.Deliver(pot, "OnHover", false);
			Assert.Same(original, mesh.material);
		}

		[Fact]
		public void MovableReachesItsTargetAndReportsArrival()
		{
			Movable movable = Add<Movable>("crow");
			// The target (30, 40) lies 50 units from the origin. At speed 10, 30 frames are
			// expected to be too few and 180 enough.
			movable.speed = 10f;
			MovementController movement = movable.gameObject.AddComponent<MovementController>();
			int arrived = 0;
			Frames(1);
			// The handler counts arrivals, so the final count of 1 shows arrival is reported once
			// and not on every frame afterwards.
			movement.onArrived += () => arrived++;

			movement.FireTargetChanged(new Vector3(30f, 40f, 0f), null);
			Frames(30);
			Assert.Equal(0, arrived);
			Frames(150);

			Assert.Equal(1, arrived);
			Assert.Equal(30f, movable.transform.position.x, 2);
			Assert.Equal(40f, movable.transform.position.y, 2);
		}

		[Fact]
		public void RotableTurnsTowardItsTargetAndReportsArrival()
		{
			GameObject valve = new GameObject("valve");
			GameObject axis = new GameObject("axis");
			axis.transform.position = new Vector3(0f, 0f, -10f);
			// The target is at (0, 5, 0) and the axis sits behind at z -10. At speed 90 the wheel
			// is expected to turn to 90 degrees within 60 frames and report a single arrival.
			Rotable rotable = Scene<Rotable>("wheel", r => { r.targetObject = valve.transform; r.axisVertex = axis.transform; r.speed = 90f; });
			RotationController rotation = rotable.GetComponent<RotationController>();
			int arrived = 0;
			Frames(1);
			rotation.onArrived += () => arrived++;

			rotation.FireTargetChanged(new Vector3(0f, 5f, 0f), null);
			Frames(60);

			Assert.Equal(1, arrived);
			Assert.Equal(90f, rotable.currentAngle);
		}

		[Fact]
		public void CameraMovesToTheShopAndBackAndTurnsTheMovingCameraOff()
		{
			GameService.instance.mode = GameModes.Play;
			Camera roof = Add<Camera>("CameraRoof");
			Camera shop = Add<Camera>("CameraShop");
			// The shop camera sits 600 below the roof camera. The moving camera is given a high
			// speed so that 30 frames are enough for either trip.
			shop.transform.position = new Vector3(0f, -600f, 0f);
			Camera moving = Add<Camera>("CameraMove");
			moving.gameObject.AddComponent<Movable>().speed = 2000f;
			moving.gameObject.AddComponent<CameraMovementController>();
			CameraService.instance.Reset();
			Frames(1);

			// Entering Shop moves the moving camera to the shop camera's height and keeps it
			// active. Back in Play it returns to height 0, turns itself off and leaves the roof
			// camera active.
			GameService.instance.mode = GameModes.Shop;
			Frames(30);
			Assert.Equal(-600f, moving.transform.position.y, 1);
			Assert.True(moving.gameObject.activeSelf);
			GameService.instance.mode = GameModes.Play;
			Frames(30);

			Assert.Equal(0f, moving.transform.position.y, 1);
			Assert.False(moving.gameObject.activeSelf);
			Assert.True(roof.gameObject.activeSelf);
		}

		[Fact]
		public void CloudsDriftOneAtATimeAndAFreedCloudStartsTheNext()
		{
			// Three clouds share a 6-second clip that does not start by itself.
			GameObject[] clouds = Enumerable.Range(0, 3).Select(i =>
			{
				GameObject cloud = new GameObject("cloud." + i);
				Animated(cloud, "cloud", 6f).playAutomatically = false;
				return cloud;
			}).ToArray();
			// Both interval bounds are set to 2 s and both speeds to 1, so the cloud timing has no
			// randomness.
			Scene<CloudCustomer>("clouds", c => { c.goClouds = clouds; c._model = new CloudCustomerModel { _minCloudIntervalInSeconds = 2f, _maxCloudIntervalInSeconds = 2f, minSpeed = 1f, maxSpeed = 1f }; });
			Func<int> drifting = () => clouds.Count(c => c.animation.isPlaying);

			// The expected counts are one cloud by frame 30, two by frame 165, one again by 195
			// once a cloud finishes, and two by 255 after the freed cloud lets the next start.
			Frames(30);
			Assert.Equal(1, drifting());
			Frames(135);
			Assert.Equal(2, drifting());
			Frames(30);
			Assert.Equal(1, drifting());
			Frames(60);
			Assert.Equal(2, drifting());
		}

		[Fact]
		public void NeighbourSpritePausesOutsideItsModesAndResumes()
		{
			GameService.instance.mode = GameModes.Play;
			tk2dSpriteAnimation library = Add<tk2dSpriteAnimation>("library");
			// A two-frame idle clip, played automatically once the sprite wakes.
			library.clips = new[] { new tk2dSpriteAnimationClip { name = "idle", frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() } } };
			tk2dAnimatedSprite sprite = Scene<tk2dAnimatedSprite>("n1", s => { s.anim = library; s.playAutomatically = true; });
			Scene<Neighbor>("neighbour", n => n.sprite = sprite);
			Frames(2);
			Assert.True(sprite.isPlaying());

			// One frame after entering Menu the sprite is expected to be paused, and one frame
			// after Play it runs again.
			GameService.instance.mode = GameModes.Menu;
			Frames(1);
			Assert.True(sprite.paused);
			GameService.instance.mode = GameModes.Play;
			Frames(1);
			Assert.False(sprite.paused);
		}

		[Fact]
		public void SwitcherPicksTheActionsAnimationAndShowsSeedsOnlyWhenSowing()
		{
			// The seed renderer is expected to be hidden after the first frame and shown only
			// while the sow descriptor is current.
			MeshRenderer seed = Add<MeshRenderer>("seed");
			AnimationDescriptor sow = new AnimationDescriptor { action = new AvailableAction(ActionTypes.UseTool, ToolTypes.Seed, ToolTypes.None), animationName = "sow", specifyTarget = false };
			AnimationDescriptor water = new AnimationDescriptor { action = new AvailableAction(ActionTypes.UseTool, ToolTypes.Can, ToolTypes.None), animationName = "water", specifyTarget = false };
			AnimationSwitcher switcher = Scene<AnimationSwitcher>("hero", a => { a.seeds = new[] { seed.transform }; a.animationDescriptors = new[] { sow, water }; });
			Frames(1);
			Assert.False(seed.enabled);

			// Switch matches descriptors by action, and the matched sow descriptor takes the
			// duration of the action passed in.
			Assert.True(switcher.Switch(new AvailableAction(ActionTypes.UseTool, ToolTypes.Seed, ToolTypes.None) { duration = 2f }, null));
			Assert.Same(sow, switcher.current);
			Assert.Equal(2f, sow.action.duration);
			Assert.True(seed.enabled);
			Assert.True(switcher.Switch(new AvailableAction(ActionTypes.UseTool, ToolTypes.Can, ToolTypes.None), null));
			Assert.False(seed.enabled);
			// Sell has no descriptor, so Switch returns false and water stays current.
			Assert.False(switcher.Switch(new AvailableAction(ActionTypes.Sell, ToolTypes.None, ToolTypes.None), null));
			Assert.Same(water, switcher.current);
		}

		/// <summary>
		/// The plain controller plays walk0 for angle 350, its nearest direction, with no flip. For
		/// the pet controller, angle 90 is expected to play walk180 with a negative x scale.
		/// </summary>
		[Theory]
		[InlineData(350, "walk0", false)]
		[InlineData(90, "walk180", true)]
		public void SpriteControllerPlaysTheClipOfTheNearestDirection(int angle, string clip, bool pet)
		{
			GameService.instance.mode = GameModes.Play;
			tk2dSpriteAnimation library = Add<tk2dSpriteAnimation>("library");
			// Eight clips, one per 45 degrees, named "walk" plus the angle so they match the
			// controller's prefix.
			library.clips = new[] { 0, 45, 90, 135, 180, 225, 270, 315 }.Select(a => new tk2dSpriteAnimationClip { name = "walk" + a, frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() } }).ToArray();
			GameObject hero = new GameObject("hero");
			// The object stays inactive while its components are configured, so the controller
			// wakes with its fields already set, as in Scene.
			hero.SetActive(false);
			tk2dAnimatedSprite sprite = hero.AddComponent<tk2dAnimatedSprite>();
			sprite.anim = library;
			TK2DAnimationController controller = pet ? hero.AddComponent<TK2DPetAnimationController>() : hero.AddComponent<TK2DAnimationController>();
			controller.composeAnimations = new ComposeAnimation[0];
			controller.allowedGameModes = new[] { GameModes.Play };
			controller._animationNamePrefix = "walk";
			if (pet)
			{
				hero.AddComponent<PetCrow>();
			}
			hero.SetActive(true);
			Frames(1);

			controller.PlayAnimation(angle, true, 10f);
			Assert.Equal(clip, library.clips[sprite.clipId].name);
			Assert.Equal(pet, sprite.transform.localScale.x < 0f);
			Assert.True(sprite.isPlaying());
			// Paused mode pauses the sprite and sets wasPaused. UnpauseAnimation after returning
			// to Play resumes it without a frame passing.
			GameService.instance.mode = GameModes.Paused;
			Frames(1);
			Assert.True(sprite.paused);
			Assert.True(controller.wasPaused);
			GameService.instance.mode = GameModes.Play;
			controller.UnpauseAnimation();
			Assert.False(sprite.paused);
		}

		[Theory]
		[InlineData(typeof(UnityAnimationController))]
		[InlineData(typeof(_3DAnimationController))]
		public void ClipControllerPausesByStoppingTimeAndResumes(Type type)
		{
			GameService.instance.mode = GameModes.Play;
			GameObject crow = new GameObject("crow");
			Animation clips = Animated(crow, "Idle", 1f);
			clips.AddClip(Clip("Fly", 1f), "Fly");
			GameObject controllerObject = new GameObject("crow.controller");
			controllerObject.SetActive(false);
			// Adding the controller by Type lets both controller kinds run through the same steps.
			AnimationController controller = (AnimationController)controllerObject.AddComponent(type);
			Set(controller, "targetObject", crow);
			controller.allowedGameModes = new[] { GameModes.Play };
			controllerObject.SetActive(true);
			Frames(1);

			// Playing Fly at speed 2 sets the clip state's speed. Shop sets it to 0 and Play
			// restores 2, so pausing is done through speed and not by stopping the clip.
			controller.PlayAnimation("Fly", true, 2f);
			Assert.True(clips.isPlaying);
			Assert.Equal(2f, clips["Fly"].speed);
			GameService.instance.mode = GameModes.Shop;
			Frames(1);
			Assert.Equal(0f, clips["Fly"].speed);
			GameService.instance.mode = GameModes.Play;
			Frames(1);
			Assert.Equal(2f, clips["Fly"].speed);
		}

		[Fact]
		public void AlphaFadesWidgetsSpritesAndRenderersInAStraightLine()
		{
			UISprite widget = Add<UISprite>("widget");
			WidgetAlpha widgetAlpha = Scene<WidgetAlpha>("widget.alpha", w => w.widget = widget);
			tk2dSprite sprite = Add<tk2dSprite>("sprite");
			MeshRenderer mesh = Add<MeshRenderer>("mesh");
			AlphaEffect fade = Scene<AlphaEffect>("fade", a => { a.fromValue = 1f; a.toValue = 0f; a.widgetAlphas = new[] { widgetAlpha }; a.sprites = new[] { sprite }; a.renderers = new[] { mesh }; });

			// Thirty-one frames into a 2-second fade from 1 to 0, the widget, sprite and mesh
			// alphas are each expected near 0.5, which shows a straight-line fade. The mesh is
			// also expected to switch to the alpha-fade shader.
			fade.StartEffect(2f);
			Frames(31);

			Assert.Equal(0.5f, widgetAlpha.alpha, 1);
			Assert.Equal(0.5f, sprite.color.a, 1);
			Assert.Equal(0.5f, mesh.material.color.a, 1);
			Assert.Equal("Custom/Unlit - AlphaFade", mesh.material.shader.name);
		}

		[Fact]
		public void FanMeshFollowsItsHandles()
		{
			GameObject fan = new GameObject("fan");
			// Four handles sit at the corners of a 10 by 10 square, and each mesh vertex mirrors
			// one handle, starting at its position.
			Vertex[] handles = new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 10, 0), new Vector3(0, 10, 0) }.Select((p, i) =>
			{
				Vertex handle = Add<Vertex>("handle." + i);
				handle.transform.position = p;
				return handle;
			}).ToArray();
			System.Collections.Generic.List<Transform> points = handles.Select((h, i) => Scene<MeshVertex>("point." + i, v => { v.mirrorVertex = h; v.transform.position = h.transform.position; }).transform).ToList();
			GameObject meshObject = new GameObject("mesh");
			meshObject.SetActive(false);
			meshObject.transform.parent = fan.transform;
			meshObject.AddComponent<MeshFilter>();
			meshObject.AddComponent<MeshRenderer>();
			MeshController controller = meshObject.AddComponent<MeshController>();
			controller.vertexes = points;
			meshObject.SetActive(true);
			Frames(2);

			// Moving the third handle must move mesh vertex 2 within two frames. The quad is split
			// along the 0-2 diagonal into (1,2,0) and (2,3,0).
			handles[2].transform.position = new Vector3(20, 15, 0);
			Frames(2);

			Assert.Equal(new[] { 1, 2, 0, 2, 3, 0 }, meshObject.GetComponent<MeshFilter>().mesh.triangles);
			Assert.Equal(new Vector3(20, 15, 0), meshObject.GetComponent<MeshFilter>().mesh.vertices[2]);
		}

		[Fact]
		public void BrightnessAndRenderQueueAreSetOnWake()
		{
			Material shared = new Material(Shader.Find("Diffuse"));
			MeshRenderer dark = Scene<MeshRenderer>("dark", r => r.sharedMaterial = shared);
			// SetBrightnessShader is fetched by name from the assembly that holds MeshController.
			dark.gameObject.AddComponent(typeof(MeshController).Assembly.GetType("SetBrightnessShader"));
			Scene<SetRenderQueue>("roof", q => q.gameObject.AddComponent<MeshRenderer>().sharedMaterial = shared);

			// The dark renderer's own material gets the brightness shader while the shared
			// material keeps Diffuse. The roof's SetRenderQueue, however, sets the queue on the
			// shared material itself.
			Assert.Equal("ShaderForBrightness", dark.material.shader.name);
			Assert.Equal("Diffuse", shared.shader.name);
			Assert.Equal((int)RenderQueueLayers.Roof, shared.renderQueue);
		}

		#endregion
	}
}
