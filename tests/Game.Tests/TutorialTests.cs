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
	public class TutorialTests : GameTest
	{
		private Profile_ _profile;
		private TutorialQuestRenderer _renderer;
		private TutorialController _seedBag;
		private TutorialController _can;
		private GuiShopManager _shop;

		public TutorialTests()
		{
			_profile = GameService.instance.gameProgress.profile;
			GameService.instance.gameProgress.profile = GameService.instance.gameProgress.CreateProfile("tutorial");
			GameService.instance.mode = GameModes.Play;
			GameService.instance.Reset();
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
			GameService.instance.gameProgress.profile = _profile;
			base.Dispose();
		}

		private static QuestDescriptorData Step(TutorialTypes type, GameEventTypes trigger)
		{
			return new QuestDescriptorData { questType = QuestTypes.Trigger, gameEventType = trigger, gameEventThrow = GameEventThrow.OnActivate, tutorialType = type, checkConstraints = true, description = "step " + type, prizes = new List<Prize>(), lot = new Lot() };
		}

		private static TutorialController Target(string name, TutorialTypes type)
		{
			GameObject go = new GameObject(name);
			TutorialController tc = go.AddComponent<TutorialController>();
			tc.parentObject = go;
			tc.tutorialTypes = new List<TutorialTypes> { type };
			return tc;
		}

		private static void FireTrigger(GameEventTypes type)
		{
			GameService.instance.gameProgress.eventDispatcher.FireEvent(new GameEvent(type, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction()));
		}

		/// <summary>
		/// A level with its GUI windows, the tutorial manager and renderer, a seed bag and a can that
		/// tutorial steps point at, and a tutorial customer offering steps.
		/// </summary>
		private QuestManager Level(params QuestDescriptorData[] steps)
		{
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
				customer.npcSettings = new[] { new TutorialNPCSettings { npcSide = NPCSide.Right, showOkButton = true } };
				customer.questSettings = Array.ConvertAll(steps, s => QuestsTests.Settings(QuestsTests.Descriptor(go, s)));
			});
		}

		[Fact]
		public void StepPointsAnArrowAtItsTargetShowsTheGuideAndIsRecordedWhenDone()
		{
			QuestManager manager = Level(Step(TutorialTypes.SeedToPot, GameEventTypes.FullCan));
			Frames(8);
			BaseQuest step = manager.GetQuest(0);
			Assert.Equal(QuestStates.Started, step.state);

			Assert.True(_seedBag.isArrowShown && _seedBag.isArrowVisible);
			Assert.Same(_seedBag.gameObject, _seedBag.goArrow.transform.parent.gameObject);
			Assert.False(_can.isArrowShown);
			Assert.True(QuestsService.instance.CheckTutorialLock(_seedBag));
			Assert.False(QuestsService.instance.CheckTutorialLock(_can));

			NPC npc = _renderer.npc;
			Assert.True(_renderer.npcVisible && _renderer.goNPC.activeSelf);
			Assert.Equal("step SeedToPot", npc.replica.label.text);
			Assert.True(npc.okButton.activeSelf);
			Assert.True(npc.spriteNPC.transform.localScale.x < 0);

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

			_shop.Open();
			Assert.False(_renderer.npcVisible);
			_shop.Close();
			Assert.True(_renderer.npcVisible);
		}

		[Fact]
		public void FinishedTutorialIsSkippedAndTheNextStepTakesTheSlot()
		{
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
			Set(GameService.instance.gameWorkflow, "_isBriefPlaying", true);
			Frames(8);
			Assert.Null(manager.GetQuest(0));
			Set(GameService.instance.gameWorkflow, "_isBriefPlaying", false);
			Frames(8);
			Assert.NotNull(manager.GetQuest(0));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TutorialFinishedOnAnotherLevelCountsOnlyWhenSkipping(bool skip)
		{
			ProfileProgress progress = GameService.instance.gameProgress.profile.profileProgress;
			progress.skipCompletedTutorials = skip;
			progress.roofProgress.levelUid = LevelTypes.Level_1;
			progress.CompleteTutorial(TutorialTypes.UseHoe);
			Assert.True(progress.IsTutorialComlpleted(TutorialTypes.UseHoe));
			progress.roofProgress.levelUid = LevelTypes.Level_2;
			Assert.Equal(skip, progress.IsTutorialComlpleted(TutorialTypes.UseHoe));
			Assert.False(progress.IsTutorialComlpleted(TutorialTypes.UseSoil));
		}

		[Fact]
		public void ControllersRegisterPerTutorialType()
		{
			Add<TutorialManager>("tutorials");
			TutorialController both = Target("pot", TutorialTypes.SeedToPot);
			both.AddTutorial(TutorialTypes.UseCan);
			TutorialController can = Target("can", TutorialTypes.UseCan);
			Frames(1);

			Assert.Equal(new[] { both, can }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseCan));
			Assert.Equal(new[] { both }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.SeedToPot));
			Assert.Null(TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseHoe));
			UnityEngine.Object.Destroy(both.gameObject);
			Frames(1);
			Assert.Equal(new[] { can }, TutorialService.instance.tutorialManager.GetTutorialControllers(TutorialTypes.UseCan));
		}

		/// <summary>
		/// A tool as its prefab holds it: the action controller and the in-box and in-hands states.
		/// </summary>
		private static T Tool<T>(string name) where T : Tool
		{
			GameObject go = new GameObject(name);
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
			AdditionalTutorialIf full = can.gameObject.AddComponent<AdditionalTutorialIf>();
			full.type = AdditionalTutorialIf.Types.FullCan;
			AdditionalTutorialIf soil = can.gameObject.AddComponent<AdditionalTutorialIf>();
			soil.type = AdditionalTutorialIf.Types.BuySoil;
			QuestCustomer customer = UnityEngine.Object.FindObjectOfType<TutorialQuestCustomer>();
			customer.questSettings[0].questDescriptor.additionalIf = full;
			customer.questSettings[1].questDescriptor.additionalIf = soil;

			Frames(8);
			Assert.Null(manager.GetQuest(0));
			Assert.True(GameService.instance.gameProgress.profile.profileProgress.IsTutorialComlpleted(TutorialTypes.BuySoil));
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
			pot.tag = "DnDTarget";
			pot.transform.position = new Vector3(100, 0, 0);
			Frames(8);
			BaseQuest step = manager.GetQuest(0);
			Assert.True(item.isArrowVisible);

			GameService.instance.onDnDChange(true, item);
			Assert.False(item.isArrowShown);
			Assert.True(pot.isArrowVisible);
			item.transform.position = new Vector3(40, 0, 0);
			GameService.instance.onDnDChange(false, item);
			Assert.Equal(0, step.timesToCompleteCounter);
			Assert.True(item.isArrowVisible);
			Assert.False(pot.isArrowShown);

			GameService.instance.onDnDChange(true, item);
			item.transform.position = new Vector3(110, 10, 0);
			GameService.instance.onDnDChange(false, item);
			Assert.Equal(1, step.timesToCompleteCounter);
		}
	}
}
