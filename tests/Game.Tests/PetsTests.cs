using System.Collections.Generic;
using System.Reflection;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Crows on a roof, the way a roof scene holds them: the roof's field, the ticket manager, the hero,
	/// ripe plants that offer themselves to pests, the pet manager and a crow with its movement, animation
	/// and head. A test activates the crow itself, or lets a level's pet manager send it in.
	/// </summary>
	public class PetsTests : GameTest
	{
		private PetCrow _crow;
		private PetInteractionManager _pets;
		private TicketManager _tickets;
		private List<RepinFruitReadyState> _ripe = new List<RepinFruitReadyState>();

		/// <summary>
		/// A clip setting as the crow's inspector holds it.
		/// </summary>
		private static CrowAnimationSettings Clip(string name)
		{
			CrowAnimationSettings settings = new CrowAnimationSettings();
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = 2f;
			typeof(CrowAnimationSettings).GetField("animationClip", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, clip);
			return settings;
		}

		/// <summary>
		/// A ripe plant of fruit at position: its ripe state offers a ticket while active and goes to
		/// the eaten state when a pest finishes it.
		/// </summary>
		private void Plant(FruitTypes fruit, Vector3 position)
		{
			GameObject go = new GameObject("plant." + fruit);
			go.transform.position = position;
			Plant plant = go.AddComponent<Plant>();
			plant.fruit = fruit;
			ActionController actions = go.AddComponent<ActionController>();
			actions.workingPlaces = new Vector3[0];
			actions.stateManager = go.AddComponent<StateManager>();
			RepinFruitReadyState ripe = State<RepinFruitReadyState>(go, "ripe");
			ripe.gameObject.AddComponent<Locked>();
			ripe.plant = plant;
			ripe.stateAfterAte = State<AbstractState>(go, "eaten");
			actions.stateManager.stateFlow = new AbstractState[] { ripe, ripe.stateAfterAte };
			_ripe.Add(ripe);
		}

		/// <summary>
		/// The roof: a 40 x 40 field of 20-unit cells around the origin, the ticket manager, the hero
		/// and a crow with the given tuning; plants adds the ripe plants. Started and run one frame, or,
		/// as a level, loaded by the workflow's Play.
		/// </summary>
		private void BuildRoof(CrowDescriptorData data, System.Action plants = null, bool level = false)
		{
			GameService.instance.Reset();
			GameService.pauseCounter = 0;
			GameService.instance.mode = GameModes.Any;
			System.Action build = () => {
				GameObject field = new GameObject("field");
				GField gField = field.AddComponent<GField>();
				gField.columns = 40;
				gField.rows = 40;
				gField.pixelsWidth = 800;
				gField.pixelsHeight = 800;
				field.AddComponent<GFieldController>();
				_tickets = new GameObject("tickets").AddComponent<TicketManager>();
				_pets = new GameObject("pets").AddComponent<PetInteractionManager>();

				GameObject hero = new GameObject("gg");
				hero.transform.position = new Vector3(300, -300, 0);
				_3DAnimationController heroAnimation = hero.AddComponent<_3DAnimationController>();
				heroAnimation.targetObject = Child<Transform>(hero, "gg_3d").gameObject;
				Animation heroModel = heroAnimation.targetObject.AddComponent<Animation>();
				heroModel.clip = Clip("idle").GetAnimationClip();
				heroModel.AddClip(heroModel.clip, "idle");
				hero.AddComponent<TaskController>()._animationController = heroAnimation;

				GameObject go = new GameObject("crow");
				MouseDispatcher mouse = go.AddComponent<MouseDispatcher>();
				go.AddComponent<AnimationController>();
				go.AddComponent<PetMovementController>();
				go.AddComponent<Movable>();
				_crow = go.AddComponent<PetCrow>();
				Set(_pets, "_crow", _crow);
				_crow.inputDispather = mouse;
				_crow.data = data;
				_crow.animationData = new Dictionary<CrowAnimationType, CrowAnimationSettings>();
				foreach (CrowAnimationType type in System.Enum.GetValues(typeof(CrowAnimationType))) {
					_crow.animationData[type] = Clip("Crow_" + type);
				}
				Animation model = Child<Animation>(go, "model");
				model.AddClip(_crow.animationData[CrowAnimationType.ROTATE_HEAD].GetAnimationClip(), "Crow_ROTATE_HEAD");
				go.AddComponent<CrowSkinController>();
				if (plants != null) {
					plants();
				}
			};
			if (level) {
				FlowTests.Level(LevelTypes.Level_1, build);
				return;
			}
			Host.LoadScene("Roof", build);
			Frames(3);
		}

		/// <summary>
		/// Quick crow: fast flights, short watching and eating, always attacking after idling.
		/// </summary>
		private static CrowDescriptorData Data()
		{
			CrowDescriptorData data = new CrowDescriptorData();
			data.fruitAttackingPriority = new List<FruitTypes>();
			data.flyingSpeed = 3000f;
			data.watchingTime = 0.5f;
			data.eatingTime = 1f;
			data.attackingChance = 100;
			data.timeToRunAway = 1000f;
			return data;
		}

		private PetStrategyTypes Doing
		{
			get { return ((PetStrategy)typeof(Pet).GetField("_currentPetStrategy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_crow)).type; }
		}

		/// <summary>
		/// Runs frames of 1/30 s until the crow is doing type, at most seconds long; false if it never did.
		/// </summary>
		private bool RunUntil(PetStrategyTypes type, float seconds = 30f)
		{
			for (int i = 0; i < seconds * 30; i++) {
				if (Doing == type) {
					return true;
				}
				Frames(1, 1f / 30f);
			}
			return Doing == type;
		}

		/// <summary>
		/// Runs frames of 1/30 s while the crow's busy is busy, at most 30 s; the game time it changed at.
		/// </summary>
		private float RunWhile(bool busy)
		{
			for (int i = 0; i < 900 && _crow.busy == busy; i++) {
				Frames(1, 1f / 30f);
			}
			Assert.NotEqual(busy, _crow.busy);
			return GameService.instance.currentTime;
		}

		[Fact]
		public void ACrowFliesInWatchesThenEatsARipePlant()
		{
			BuildRoof(Data(), () => Plant(FruitTypes.Tomato, new Vector3(100, 100, 0)));
			RepinFruitReadyState ripe = _ripe[0];
			Assert.Same(_tickets, GameService.instance.ticketManager);
			Assert.NotNull(PetService.instance.petInteractionManager);
			Assert.Single(_tickets.unholdedTickets);

			_crow.Activate();
			Assert.True(_crow.busy);
			Assert.Equal(PetStrategyTypes.CrowMovingToRoof, Doing);
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch));
			Assert.True(RunUntil(PetStrategyTypes.CrowAttackPeck));
			Assert.True(Vector2.Distance(new Vector2(100, 100), _crow.transform.position) < 5f);
			Assert.True(ripe.Locked);
			Assert.True(ripe.isPaused);
			Assert.Empty(_tickets.unholdedTickets);

			Frames(40, 1f / 30f);
			Assert.False(ripe.isActive);
			Assert.True(ripe.stateAfterAte.isActive);
			Assert.False(ripe.Locked);
			Assert.Equal(1, ripe.plant.ripeCounter);
			Assert.Empty(_tickets.tickets);
			Assert.True(_crow.busy);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void ACrowWhosePlantIsEatenOnItsWayFliesOnToTheNextRipePlant()
		{
			CrowDescriptorData data = Data();
			data.flyingSpeed = 300f;
			data.fruitAttackingPriority.Add(FruitTypes.Tomato);
			BuildRoof(data, () => {
				Plant(FruitTypes.Tomato, new Vector3(100, 100, 0));
				Plant(FruitTypes.Apple, new Vector3(-100, 100, 0));
			});
			_crow.Activate();
			Assert.True(RunUntil(PetStrategyTypes.CrowMovingToTargetPlant));
			Frames(3, 1f / 30f);
			Assert.Same(_ripe[0], _crow.runtimeData.ticket.ownerState);

			// Another pest finishes the plant while the crow flies to it.
			_ripe[0].ForceComplete();
			Frames(1, 1f / 30f);
			Assert.False(_ripe[0].isActive);
			Assert.Equal(PetStrategyTypes.CrowMovingToTargetPlant, Doing);
			Assert.Same(_ripe[1], _crow.runtimeData.ticket.ownerState);
			Assert.True(_crow.runtimeData.ticket.hold);
			Assert.True(RunUntil(PetStrategyTypes.CrowAttackPeck, 2f));
			Assert.True(Vector2.Distance(new Vector2(-100, 100), _crow.transform.position) < 5f);
			Frames(40, 1f / 30f);
			Assert.True(_ripe[1].stateAfterAte.isActive);
			Assert.Empty(Host.exceptions);
		}
	
		private void Click()
		{
			UICamera.Deliver(_crow.gameObject, "OnClick");
		}

		[Fact]
		public void ClicksScareTheCrowAndEnoughScaresKickItOffTheRoof()
		{
			CrowDescriptorData data = Data();
			data.watchingTime = 30f;
			data.hitsToScare = 2;
			data.minIntervalBetweenHits = 0.5f;
			BuildRoof(data);
			_crow.Activate();
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch));

			// Two clicks closer than minIntervalBetweenHits count once.
			Click();
			Click();
			Assert.Equal(1, _crow.runtimeData.hitsCounter);
			Frames(20, 1f / 30f);
			Click();
			Assert.True(_crow.runtimeData.scaring);
			Assert.Equal(0, _crow.runtimeData.hitsCounter);
			Assert.True(RunUntil(PetStrategyTypes.CrowMovingFromRoof, 1f));
			Assert.True(_crow.runtimeData.movingFromRoof);
			Click();
			Assert.Equal(0, _crow.runtimeData.hitsCounter);

			// Off the roof it waits, then its raid ends.
			Assert.True(RunUntil(PetStrategyTypes.CrowPeck));
			Assert.True(Mathf.Abs(_crow.transform.position.x) > 400 || Mathf.Abs(_crow.transform.position.y) > 400);
			RunWhile(true);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void ALevelSendsItsCrowInAtEachEntrysTimeTheSecondAfterTheFirstIsScaredOff()
		{
			CrowSettings first = new CrowSettings { descriptor = Data(), appearTimeInSeconds = 5f };
			CrowSettings second = new CrowSettings { descriptor = Data(), appearTimeInSeconds = 3f, isRelativeTime = true, relativeSettingsIndex = 0 };
			first.descriptor.watchingTime = 30f;
			BuildRoof(Data(), () => {
				new GameObject("roof").AddComponent<RoofManager>();
				_pets.crowSettings.Add(first);
				_pets.crowSettings.Add(second);
			}, true);

			Assert.InRange(RunWhile(false), 5f, 5.1f);
			Assert.Same(first.descriptor, _crow.data);
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch));
			Click();
			float scaredOff = RunWhile(true);
			Assert.InRange(RunWhile(false), scaredOff + 3f, scaredOff + 3.1f);
			Assert.Same(second.descriptor, _crow.data);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void AWatchingCrowTurnsItsHeadTowardTheHero()
		{
			CrowDescriptorData data = Data();
			data.watchingTime = 30f;
			BuildRoof(data);
			_crow.Activate();
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch));
			Transform hero = GameObject.Find("gg").transform;
			AnimationState head = _crow.GetComponentInChildren<Animation>()["Crow_ROTATE_HEAD"];
			// The head shows the look taken in the frame before, so each reading takes two frames.
			hero.position = _crow.transform.position + new Vector3(300, 0, 0);
			Frames(2);
			Assert.Equal(0f, head.speed);
			float towardRight = head.time;
			hero.position = _crow.transform.position - new Vector3(300, 0, 0);
			Frames(2);
			Assert.NotEqual(towardRight, head.time);
			// A crow turned away still turns its head the short way round to the hero.
			_crow.GetComponentInChildren<Animation>().transform.rotation = Quaternion.Euler(0f, 330f, 0f);
			hero.position = _crow.transform.position + new Vector3(300, 0, 0);
			Frames(2);
			Assert.Equal(1.8f, head.time, 3);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void ACrowScaredOnItsWayInLandsAndIdles()
		{
			CrowDescriptorData data = Data();
			data.flyingSpeed = 300f;
			data.scaredToKickAway = 2;
			data.attackingChance = 0;
			BuildRoof(data);
			_crow.Activate();
			Frames(2, 1f / 30f);
			Assert.Equal(PetStrategyTypes.CrowMovingToRoof, Doing);
			Click();
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch, 2f));
			Assert.True(_crow.busy);
			Assert.Empty(Host.exceptions);
		}

		[Theory]
		[InlineData(15f, true)]
		[InlineData(0.5f, false)]
		public void AfterAnAttackTheCrowAttacksAgainOnlyWithinMovingAroundTimeOut(float timeOut, bool attacksAgain)
		{
			CrowDescriptorData data = Data();
			data.watchingTime = 16f;
			data.movingAroundTimeOut = timeOut;
			BuildRoof(data, () => {
				Plant(FruitTypes.Tomato, new Vector3(100, 100, 0));
				Plant(FruitTypes.Apple, new Vector3(-100, 100, 0));
			});
			_crow.Activate();
			Assert.True(RunUntil(PetStrategyTypes.CrowAttackPeck, 20f));
			Assert.True(RunUntil(PetStrategyTypes.CrowMovingToTargetPlant, 2f) || !attacksAgain);
			Frames(90, 1f / 30f);
			Assert.Equal(attacksAgain, _ripe.TrueForAll(ripe => ripe.stateAfterAte.isActive));
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void AnIdleCrowHopsWithinTheCellsItAsksFor()
		{
			CrowDescriptorData data = Data();
			data.watchingTime = 0.1f;
			data.attackingChance = 0;
			BuildRoof(data);
			_crow.Activate();
			Assert.True(RunUntil(PetStrategyTypes.CrowWatch));
			int hops = 0;
			for (int i = 0; i < 300; i++) {
				PetStrategyTypes before = Doing;
				Frames(1, 1f / 30f);
				if (before == PetStrategyTypes.CrowRandomMoving && Doing == PetStrategyTypes.CrowWatch) {
					hops++;
					// Cells 10..30 of 20 units on a field centred on the origin.
					Assert.InRange(_crow.transform.position.x, -200.5f, 200.5f);
					Assert.InRange(_crow.transform.position.y, -200.5f, 200.5f);
				}
			}
			Assert.True(hops > 5);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void PestsPickRipePlantsByFruitPriorityAndNotHeldOnes()
		{
			Plant plant = null;
			BuildRoof(Data(), () => {
				Plant(FruitTypes.Tomato, new Vector3(100, 100, 0));
				Plant(FruitTypes.Apple, new Vector3(-100, 100, 0));
				plant = _ripe[1].plant;
			});
			// The older plant states open the same tickets for their ripe fruit.
			GatherFruitState gather = new GatherFruitState();
			gather.stateManager = plant.model.stateManager;
			int gatherTicket = _tickets.OpenTicket(TicketTypes.RepinFruitReady, gather);
			Assert.Equal(3, _tickets.unholdedTickets.Count);

			List<FruitTypes> apples = new List<FruitTypes> { FruitTypes.Apple };
			Ticket ticket = _tickets.GetTicketByPriority(new List<FruitTypes> { FruitTypes.Cherry, FruitTypes.Tomato });
			Assert.Same(_ripe[0], ticket.ownerState);
			ticket.hold = true;
			Assert.Null(_tickets.GetTicketByPriority(new List<FruitTypes> { FruitTypes.Tomato }, false));
			Assert.NotSame(ticket, _tickets.GetTicketByPriority(null));
			ticket.hold = false;
			Assert.Same(ticket, _tickets.GetTicketByPriority(new List<FruitTypes> { FruitTypes.Tomato }));

			_tickets.CloseTicket(_tickets.GetTicketByPriority(apples).uid);
			_tickets.CloseTicket(_tickets.GetTicketByPriority(apples).uid);
			Assert.Null(_tickets.GetTicketByPriority(apples, false));
			Assert.Single(_tickets.tickets);
		}
	}
}
