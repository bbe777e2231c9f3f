/*
 * Runs quests inside a loaded "level" scene and checks how they respond. Each test builds the
 * scene through Scene: a shop object with empty price and shelf lists and two fruit families, plus
 * a quests object with the manager and executor, to which the test adds renderers, customers and
 * descriptors. Descriptors get their private data by reflection before the first frame, and Frames
 * then lets Start and the update loop offer the quests. After that, a test fires game events
 * through the profile's event dispatcher or edits progress data directly, and asserts on counters,
 * states, prizes and GUI labels. All state lives in the shared GameService, ShopService,
 * GuiService and QuestsService singletons, so tests read it through those singletons rather than
 * through saved references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Quests as a level scene holds them: the quest manager, the executor, renderers and customers on
	/// scene objects, run by the frame loop.
	/// </summary>
	public class QuestsTests : QuestTest
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each test, so every test runs this
		/// constructor and gets its own profile named quests.
		/// </summary>
		public QuestsTests() : base("quests")
		{
		}

		/// <summary>
		/// Builds a descriptor component on parent that carries data, ready for a customer's quest
		/// settings.
		/// </summary>
		internal static QuestDescriptor Descriptor(GameObject parent, QuestDescriptorData data)
		{
			QuestDescriptor descriptor = parent.AddComponent<QuestDescriptor>();
			// The data is written into the private _data field by reflection because the
			// descriptor is built in code, not loaded from a scene. If the field is renamed,
			// GetField returns null and this line throws.
			typeof(QuestDescriptor).GetField("_data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(descriptor, data);
			return descriptor;
		}

		/// <summary>
		/// Only the descriptor is set, so every other option of the settings (appearFromPrevious,
		/// condition and so on) keeps its default until a test changes it.
		/// </summary>
		internal static QuestSettings Settings(QuestDescriptor descriptor)
		{
			return new QuestSettings { questDescriptor = descriptor };
		}

		/// <summary>
		/// Loads a scene with the quest manager and executor and what build adds; Start runs in the
		/// first frame.
		/// </summary>
		internal static QuestManager Scene(Action<GameObject> build)
		{
			// Assigned inside the callback and read after LoadScene returns. The callback must
			// therefore have run by then, or the GetComponent call below throws on null.
			GameObject quests = null;
			Host.LoadScene("level", () =>
			{
				GameObject shop = new GameObject("shop");
				PriceManager prices = shop.AddComponent<PriceManager>();
				// Empty arrays rather than null: nothing is for sale or on a shelf unless a test
				// fills these in later, as the random quest and neighbour tests do with
				// productsToSell.
				prices.productsToSell = new ProductSellDescriptor[0];
				prices.productsToBuy = new ProductBuyDescriptor[0];
				shop.AddComponent<ShopManager>().shelfs = new ShelfTypes[0];
				FruitSettingsManager fruits = shop.AddComponent<FruitSettingsManager>();
				// Apple and Cherry form the Fruit family and Tomato and Cucumber the Vegetable
				// family. The achievement test relies on this, since a Tomato harvest there
				// completes the vegetable achievement but not the fruit one.
				fruits.fruitFamilySettings.Add(new FruitFamilySettings { family = FruitFamilyTypes.Fruit, fruits = { FruitTypes.Apple, FruitTypes.Cherry } });
				fruits.fruitFamilySettings.Add(new FruitFamilySettings { family = FruitFamilyTypes.Vegetable, fruits = { FruitTypes.Tomato, FruitTypes.Cucumber } });
				quests = new GameObject("quests");
				quests.AddComponent<QuestManager>();
				quests.AddComponent<QuestExecutor>();
				// build receives the quests object after the manager and executor are on it, so
				// what a test adds sits on the same object as both.
				build(quests);
			});
			return quests.GetComponent<QuestManager>();
		}

		private static QuestDescriptorData Trigger(GameEventTypes type, int times = 1)
		{
			// The event throw is OnActivate, matching what FireTrigger sends. The prizes list
			// starts empty, so tests can Add to it without a null check.
			return new QuestDescriptorData { questType = QuestTypes.Trigger, gameEventType = type, gameEventThrow = GameEventThrow.OnActivate, timesToComplete = times, prizes = new List<Prize>() };
		}

		private static void FireTrigger(GameEventTypes type)
		{
			// Sends the Trigger category with the same OnActivate throw a Trigger descriptor waits
			// for. The empty AvailableAction is what a trigger event carries here.
			GameService.instance.gameProgress.eventDispatcher.FireEvent(new GameEvent(type, GameEventCategories.Trigger, GameEventThrow.OnActivate, new AvailableAction()));
		}

		/// <summary>
		/// A trigger customer offering the quests of datas, shown by the trigger renderer, after the
		/// scene's first frames; returns the manager.
		/// </summary>
		private static QuestManager Offer(params QuestDescriptorData[] datas)
		{
			// The customer gets uid 1 and a questLimit of -1. Tests that expect several quests
			// from one customer set -1 like this, while single-quest tests leave the limit alone.
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questLimit = -1;
				// Each data gets its own descriptor on the quests object, and the settings are
				// kept in the order of datas. Tests then look up the resulting quests by index in
				// that order.
				customer.questSettings = Array.ConvertAll(datas, d => Settings(Descriptor(go, d)));
			});
			// Five frames give Start and the offering of the quests time to run before callers
			// read manager.GetQuest.
			Frames(5);
			return manager;
		}

		internal static QuestDescriptorData Data(QuestTypes type, int times = 1)
		{
			// A fresh Lot is included, so callers can set lot fields such as fruitType directly
			// without a null check.
			return new QuestDescriptorData { questType = type, timesToComplete = times, prizes = new List<Prize>(), lot = new Lot() };
		}

		/// <summary>
		/// An order to put fruit (of no product) into a box.
		/// </summary>
		private static QuestDescriptorData Order(FruitTypes fruit, int times = 1)
		{
			// The quest is of type Action with the PutFruit basket action, asking for times units
			// of fruit. The fruit is named both in the lot and as the single product component.
			QuestDescriptorData data = Data(QuestTypes.Action, times);
			data.action = Basket(ActionTypes.PutFruit);
			data.productType = ProductTypes.None;
			data.lot.fruitType = fruit;
			data.productComponents = Fruit(fruit);
			return data;
		}

		private static AvailableAction Basket(ActionTypes type)
		{
			return new AvailableAction(type, ToolTypes.Basket, ToolTypes.None);
		}

		private static ProductComponent[] Fruit(FruitTypes fruit, int count = 1)
		{
			// A single component of count units, one by default.
			return new[] { new ProductComponent { componentType = fruit, count = count } };
		}

		private static void Fire(GameEvent gameEvent)
		{
			GameService.instance.gameProgress.eventDispatcher.FireEvent(gameEvent);
		}

		private static LevelProgress Level
		{
			// Read through the current profile on every access, so it always follows whichever
			// profile the base class has installed for the test.
			get { return GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress; }
		}

		/// <summary>
		/// Adds T to go and gives every empty engine or NGUI reference of it (public or serialized) an
		/// object of its own, as the scene's prefab would; empty arrays for arrays of them.
		/// </summary>
		internal static T Filled<T>(GameObject go) where T : Component
		{
			// T must derive from MonoBehaviour, because the walk up the base types stops only
			// there. DeclaredOnly makes each class in the chain contribute its own fields exactly
			// once.
			T component = go.AddComponent<T>();
			for (Type type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					Type ft = field.FieldType;
					// For an array, the element's assembly decides. Only types from the
					// UnityEngine and Plugins assemblies qualify, which covers engine types and
					// the NGUI ones the summary names.
					string assembly = (ft.IsArray ? ft.GetElementType() : ft).Assembly.GetName().Name;
					// Fields that already hold a value, whether from an initializer or a
					// serialized default, are kept. Fields of any type from other assemblies are
					// skipped.
					if (field.GetValue(component) != null || (assembly != "UnityEngine" && assembly != "Plugins"))
						continue;
					// Array fields become empty arrays of their element type, so loops over them
					// run zero times. Fields that are neither arrays nor GameObject or Component
					// types are left null.
					if (ft.IsArray)
						field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
					{
						// Each filled field gets a child named after the field and parented under
						// go, so GetComponentInChildren calls on go can reach it.
						GameObject child = new GameObject(field.Name);
						child.transform.parent = go.transform;
						// A GameObject field receives the child itself, and a Transform field
						// receives the child's existing transform, because Unity does not add a
						// second Transform. Any other component type is added to the child.
						field.SetValue(component, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft));
					}
				}
			}
			return component;
		}

		/// <summary>
		/// The level's GUI that the base quest renderer fills: diary, quest panel, panels and mood.
		/// </summary>
		private static void LevelGui()
		{
			GameObject gui = new GameObject("gui");
			// An orthographic size of 384 sets half the view height to 384 units for the GUI
			// camera.
			gui.AddComponent<Camera>().orthographicSize = 384;
			gui.AddComponent<UICamera>();
			// Registered in GuiService, which is where the quest renderers and the window tests
			// look up the GUI manager.
			GuiService.instance.guiManager = gui.AddComponent<GuiManager>();
			gui.AddComponent<LocalizationManager>();
			gui.AddComponent<RoofManager>();
			gui.AddComponent<SoundManager>();
			NGUIPanelsController panels = gui.AddComponent<NGUIPanelsController>();
			// Set writes private fields by name. The panels controller is given an empty panel
			// list and NONE as its start panel.
			Set(panels, "panelsByType", new List<PanelByType>());
			Set(panels, "startPanel", PanelType.NONE);
			EmotionController emotion = Filled<EmotionController>(gui);
			// Four mood sprite names are set, filling the slots that Filled leaves as an empty
			// array.
			Set(emotion, "emotionSprite", new[] { "sad", "normal", "happy", "very happy" });
			List<GameObject> rows = new List<GameObject>();
			List<QuestTask> panelRows = new List<QuestTask>();
			// Three rows each for the diary and the quest panel. A main quest with two tasks then
			// leaves one row unused, which the main-quest test checks as row 2 being inactive.
			for (int i = 0; i < 3; i++)
			{
				rows.Add(Filled<QuestTask>(new GameObject("diary task " + i)).gameObject);
				panelRows.Add(Filled<QuestTask>(new GameObject("panel task " + i)));
			}
			// The diary and quest panel are separate root objects, not children of gui. They are
			// reached through their own references, such as NGUIDiaryController.Instance.
			NGUIDiaryController diary = Filled<NGUIDiaryController>(new GameObject("diary"));
			Set(diary, "visualTasks", rows);
			Set(Filled<NGUIQuestPanelController>(new GameObject("quest panel")), "tasks", panelRows);
		}

		/// <summary>
		/// A level's main quest: a compose quest with one trigger task per type.
		/// </summary>
		private static QuestDescriptor MainQuest(GameObject go, params GameEventTypes[] tasks)
		{
			// A Compose quest marked as the level's base quest, with one trigger child per event
			// type, each needing one firing.
			QuestDescriptorData data = Data(QuestTypes.Compose);
			data.isBaseQuest = true;
			// The title is built from the first type, giving for example "level FullCan". At least
			// one type is needed, or tasks[0] throws.
			data.title = "level " + tasks[0];
			QuestDescriptor main = Descriptor(go, data);
			main.childQuests = Array.ConvertAll(tasks, t => Descriptor(go, Trigger(t)));
			return main;
		}

		[Fact]
		public void CustomerOffersItsQuestThroughTheManagerAndItCompletesOnItsTrigger()
		{
			// The quest waits for FullCan, pays 25 money on completion and comes from a customer
			// with uid 7.
			QuestDescriptorData data = Trigger(GameEventTypes.FullCan);
			data.givePrize = true;
			data.prizes.Add(new Prize { prizeType = PrizeTypes.Currency, prizeCurrencyType = CurrencyTypes.Money, amount = 25 });
			TriggerQuestCustomer customer = null;
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 7;
				customer.questSettings = new[] { Settings(Descriptor(go, data)) };
			});
			// After five frames, the customer should be registered with the manager, the trigger
			// renderer known, and quest 0 a started TriggerQuest.
			Frames(5);

			Assert.Same(customer, manager.registeredQuestCustomers[0]);
			QuestRenderer renderer;
			Assert.True(manager.GetQuestRenderer(QuestRendererTypes.TriggerQuestRenderer, out renderer));
			BaseQuest quest = manager.GetQuest(0);
			Assert.IsType<TriggerQuest>(quest);
			Assert.Equal(QuestStates.Started, quest.state);

			// The money is read before the triggers, so the check below measures only the prize.
			float money = Level.progressData.money;
			// NeedSoil matches no quest here, so only the following FullCan completes it. The
			// money then rises by exactly 25, once.
			FireTrigger(GameEventTypes.NeedSoil);
			FireTrigger(GameEventTypes.FullCan);
			Frames(2);
			Assert.True(quest.completed);
			Assert.Equal(money + 25, Level.progressData.money);
		}

		[Fact]
		public void TimedQuestBreaksOnTimeoutAndAMessageQuestCompletesOnIt()
		{
			// Both quests have a due time of 1. The trigger quest should break on its timeout, and
			// the message quest should count the timeout as completion.
			QuestDescriptorData timed = Trigger(GameEventTypes.FullCan);
			timed.limitedTime = true;
			timed.dueTime = 1f;
			QuestDescriptorData message = Data(QuestTypes.Message);
			message.limitedTime = true;
			message.dueTime = 1f;
			QuestManager manager = Offer(timed, message);
			BaseQuest trigger = manager.GetQuest(0), note = manager.GetQuest(1);
			bool timedOut = false;
			trigger.onTimeoutQuest += q => timedOut = true;

			// Three frames of 1 each pass the 1f due time. The trigger quest fires its timeout
			// handler and is marked breaked in its settings without completing.
			Frames(3, 1f);
			Assert.True(timedOut);
			Assert.False(trigger.completed);
			Assert.True(trigger.questSettings.breaked);
			Assert.True(note.completed);
		}

		[Theory]
		[InlineData(FruitTypes.Apple, 2)]
		[InlineData(FruitTypes.Cherry, 0)]
		public void PutFruitQuestWithoutProductCountsTheAskedFruit(FruitTypes fruit, int counted)
		{
			// The order asks for three apples. The put event below carries 2 units of the fruit
			// under test: Apple counts both (counter 2), while Cherry counts nothing (counter 0).
			BaseQuest quest = Offer(Order(FruitTypes.Apple, 3)).GetQuest(0);

			GameEvent put = new GameEvent(GameEventCategories.Action, Basket(ActionTypes.PutFruit), true);
			put.components = Fruit(fruit);
			put.count = 2;
			Fire(put);
			Assert.Equal(counted, quest.timesToCompleteCounter);
		}

		[Fact]
		public void ASecondQuestAskingForTheSameFruitIsNotOfferedAlongside()
		{
			// Of the two Apple orders only the first is offered. Index 1 therefore holds the
			// Cherry order, and no third quest exists.
			QuestManager manager = Offer(Order(FruitTypes.Apple), Order(FruitTypes.Apple), Order(FruitTypes.Cherry));
			Assert.Equal(FruitTypes.Apple, manager.GetQuest(0).data.lot.fruitType);
			Assert.Equal(FruitTypes.Cherry, manager.GetQuest(1).data.lot.fruitType);
			Assert.Null(manager.GetQuest(2));
		}

		[Fact]
		public void CompletingTheMainQuestStartsTheNextOneAndTheDiaryShowsItsTasks()
		{
			// Two main quests are used. The second has appearFromPrevious set and two tasks,
			// NeedSoil and Weed. The statistic, badge and diary are checked as the first quest is
			// followed by the second.
			QuestCustomer customer = null;
			QuestsStatisticController progress = null;
			NotificationRenderer badge = null;
			QuestManager manager = Scene(go =>
			{
				LevelGui();
				go.AddComponent<NotificationManager>();
				Filled<BaseQuestRenderer>(go).showNotificatons = true;
				badge = Filled<NotificationRenderer>(new GameObject("new quest badge"));
				customer = go.AddComponent<QuestCustomer>();
				customer._uid = 0;
				customer._questDescriptors = new List<QuestDescriptor>();
				QuestSettings next = Settings(MainQuest(go, GameEventTypes.NeedSoil, GameEventTypes.Weed));
				next.appearFromPrevious = true;
				customer.questSettings = new[] { Settings(MainQuest(go, GameEventTypes.FullCan)), next };
				progress = Filled<QuestsStatisticController>(new GameObject("progress"));
			});
			Frames(5);
			ComposeQuest first = (ComposeQuest)manager.GetQuest(0);
			Assert.Equal(QuestStates.Started, first.state);
			Assert.Null(manager.GetQuest(2));
			// "0/2" counts finished main quests out of the two that the customer holds.
			Assert.Equal("0/2", progress.labelStatistic.text);
			Assert.True(badge.notification.gameObject.activeSelf);
			// The badge is hidden here, so the check after the first quest completes shows that
			// the next quest raises it again.
			badge.DeactivateNotification();

			// Completing FullCan completes the one-task first quest. After the frames, the next
			// main quest is found at index 2.
			FireTrigger(GameEventTypes.FullCan);
			Frames(4);
			Assert.True(first.completed);
			ComposeQuest second = (ComposeQuest)manager.GetQuest(2);
			Assert.Equal(QuestStates.Started, second.state);
			Assert.Equal("1/2", progress.labelStatistic.text);
			// One of two done gives a slider value of 1/2 = 0.5, matching the "1/2" label.
			Assert.Equal(0.5f, progress.slider.sliderValue);
			Assert.True(badge.notification.gameObject.activeSelf);

			NGUIDiaryController diary = NGUIDiaryController.Instance;
			// The second quest has two tasks, so diary rows 0 and 1 are shown, row 2 of the three
			// stays hidden, and row 1 is bound to the second child.
			Assert.True(diary.VisualTasks[1].activeSelf);
			Assert.False(diary.VisualTasks[2].activeSelf);
			Assert.Same(second.cachedChildQuests[1], diary.VisualTasks[1].GetComponent<QuestTask>().baseQuest);
			Assert.Equal("questStatistiC_grandma", Service.QuestsService.instance.baseQuestRenderer.spritePerson.spriteName);

			// Breaking the quest and restarting it through its customer should start it again and
			// bind the diary rows afresh, with row 0 holding the first child and no exception
			// recorded by Host along the way.
			second.Break();
			Frames(2);
			customer.RestartQuest(second);
			Frames(3);
			Assert.Equal(QuestStates.Started, second.state);
			Assert.Same(second.cachedChildQuests[0], diary.VisualTasks[0].GetComponent<QuestTask>().baseQuest);
			Assert.Empty(Host.exceptions);
		}

		[Fact]
		public void ATaskRowGivenAnotherQuestNoLongerFollowsTheFirst()
		{
			QuestTask row = Filled<QuestTask>(new GameObject("diary task"));
			BaseQuest first = new TriggerQuest(0, Trigger(GameEventTypes.FullCan), QuestCustomerTypes.Base);
			BaseQuest second = new TriggerQuest(1, Trigger(GameEventTypes.Weed), QuestCustomerTypes.Base);
			// The same row is given two quests in turn. After the second Init, the first quest's
			// completion handler should be cleared and the second's set.
			row.Init(first, 0);
			row.Init(second, 0);
			Assert.Null(first.onCompleteQuest);
			Assert.NotNull(second.onCompleteQuest);
		}

		[Fact]
		public void ProduceGatherAndFactoryQuestsCountTheirMatchingEvents()
		{
			// Salad needs 3 Tomato and 3 Cucumber. The first event lists the same components in
			// the opposite order and counts. After the Cucumber count in the same event object
			// drops to 2, the event no longer matches, so the counter stays at 1.
			QuestDescriptorData produce = Data(QuestTypes.Produce, 5);
			produce.productType = ProductTypes.Salad;
			produce.productComponents = new[] { new ProductComponent { componentType = FruitTypes.Tomato, count = 3 }, new ProductComponent { componentType = FruitTypes.Cucumber, count = 3 } };
			// strictSequence is on: two apples count as 2, and the Cherry event that follows
			// resets the counter to 0 instead of leaving it unchanged.
			QuestDescriptorData gather = Data(QuestTypes.GatherFruit, 5);
			gather.productComponents = Fruit(FruitTypes.Apple);
			gather.strictSequence = true;
			QuestDescriptorData factory = Data(QuestTypes.StartFactory, 5);
			factory.lot.factoryType = FactoryTypes.SaladFactory;
			QuestManager manager = Offer(produce, gather, factory);

			GameEvent salad = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Produce, GameEventThrow.ApplyActionSuccessful);
			salad.productType = ProductTypes.Salad;
			salad.components = new[] { new ProductComponent { componentType = FruitTypes.Cucumber, count = 3 }, new ProductComponent { componentType = FruitTypes.Tomato, count = 3 } };
			Fire(salad);
			salad.components[0].count = 2;
			Fire(salad);
			Assert.Equal(1, manager.GetQuest(0).timesToCompleteCounter);

			GameEvent apples = new GameEvent(GameEventTypes.RepinFruitReady, GameEventCategories.Plant, GameEventThrow.ApplyActionSuccessful);
			apples.components = Fruit(FruitTypes.Apple);
			apples.count = 2;
			Fire(apples);
			Assert.Equal(2, manager.GetQuest(1).timesToCompleteCounter);
			apples.components = Fruit(FruitTypes.Cherry);
			Fire(apples);
			Assert.Equal(0, manager.GetQuest(1).timesToCompleteCounter);

			// Only the SaladFactory start matches the factory quest's lot, so the AppleJuicer
			// start leaves its counter at 1.
			GameEvent started = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Factory);
			started.lot = new Lot { factoryType = FactoryTypes.SaladFactory };
			Fire(started);
			started.lot = new Lot { factoryType = FactoryTypes.AppleJuicer };
			Fire(started);
			Assert.Equal(1, manager.GetQuest(2).timesToCompleteCounter);
		}

		[Fact]
		public void FillBasketQuestCountsOnlyGatheringWithAFullEnoughBasket()
		{
			QuestDescriptorData data = Data(QuestTypes.FillBasket, 3);
			data.productComponents = Fruit(FruitTypes.Any);
			// A gather counts only when the tool's filled amount reaches 4. The first gather
			// happens with filled still at 0 and leaves the counter at 0.
			data.filledAmount = 4;
			BaseQuest quest = Offer(data).GetQuest(0);
			GameObject held = new GameObject("basket");
			// The object is deactivated before AddComponent, so Unity does not run the basket's
			// Awake while the test uses it only as the event's tool.
			held.SetActive(false);
			Basket basket = held.AddComponent<Basket>();
			basket.toolType = ToolTypes.Basket;

			GameEvent gather = new GameEvent(GameEventCategories.Action, Basket(ActionTypes.GatherFruit), true);
			gather.components = Fruit(FruitTypes.Apple);
			gather.tool = basket;
			Fire(gather);
			Assert.Equal(0, quest.timesToCompleteCounter);
			basket.filled = 4;
			Fire(gather);
			Assert.Equal(1, quest.timesToCompleteCounter);
		}

		[Fact]
		public void EarnAndPlantsQuestsFollowTheBalanceAndThePlantCount()
		{
			ProfileProgressData profile = GameService.instance.gameProgress.profile.profileProgress.progressData;
			// The Earn quest on crystals checks the balance, so its counter starts at the current
			// balance of 10 and later follows it to 17.
			profile.crystals = 10;
			QuestDescriptorData balance = Data(QuestTypes.Earn, 100);
			balance.currencyType = CurrencyTypes.Crystals;
			QuestDescriptorData gains = Data(QuestTypes.Earn, 100);
			gains.currencyType = CurrencyTypes.Money;
			// With checkBalance off, the Money quest counts what is earned. +25.7 counts as 25,
			// and the later -20 spend leaves it there.
			gains.checkBalance = false;
			QuestDescriptorData plants = Data(QuestTypes.PlantsCounter, 5);
			QuestManager manager = Offer(balance, gains, plants);
			Assert.Equal(10, manager.GetQuest(0).timesToCompleteCounter);

			profile.crystals = 17;
			Level.progressData.money += 25.7f;
			Level.progressData.money -= 20;
			Assert.Equal(17, manager.GetQuest(0).timesToCompleteCounter);
			Assert.Equal(25, manager.GetQuest(1).timesToCompleteCounter);

			Plant plant = new GameObject("plant").AddComponent<Plant>();
			plant.fruit = FruitTypes.Tomato;
			int before = Level.statistic.plantsCount;
			// The plant quest's counter tracks the level's plant count: the count from before plus
			// the 2 added.
			Level.statistic.AddPlant(plant, 2);
			Assert.Equal(before + 2, manager.GetQuest(2).timesToCompleteCounter);
		}

		private static BaseQuest SavedAndLoaded(BaseQuest quest)
		{
			using (MemoryStream file = new MemoryStream())
			{
				// A round trip through BinaryFormatter, so the returned quest is a separate object
				// rebuilt from the serialized one. BaseQuest and whatever it references must be
				// serializable for this to work.
				new BinaryFormatter().Serialize(file, quest);
				file.Position = 0;
				return (BaseQuest)new BinaryFormatter().Deserialize(file);
			}
		}

		[Fact]
		public void ASavedStartedQuestCountingSceneItemsFollowsThemOnceLoadedAndABrokenOneDoesNot()
		{
			// A Sell quest that counts through the level statistic for item index 0, three times.
			QuestDescriptorData data = Data(QuestTypes.Sell, 3);
			data.useStatistic = true;
			data.pbdIndex = 0;
			BaseQuest quest = Offer(data).GetQuest(0);
			Assert.Equal(QuestStates.Started, quest.state);

			BaseQuest loaded = SavedAndLoaded(quest);
			// The loaded copy, still in the Started state, counts statistic items after loading,
			// reaching 2.
			Level.statistic.AddItem(0, 2);
			Assert.Equal(2, loaded.timesToCompleteCounter);

			// After the break and one frame, a further item should move neither the original
			// (which also counted to 2) nor a copy saved in the broken state.
			quest.Break();
			Frames(1);
			BaseQuest broken = SavedAndLoaded(quest);
			Level.statistic.AddItem(0, 1);
			Assert.Equal(2, quest.timesToCompleteCounter);
			Assert.Equal(2, broken.timesToCompleteCounter);
		}

		[Fact]
		public void ScreenUpgradeBuyAndMultiactionQuestsCountTheirEvents()
		{
			// A quest that counts the opening of any UI, with uiOpen set. Opening and closing the
			// window once gives a count of 1.
			QuestDescriptorData screen = Data(QuestTypes.UIOpen);
			screen.uiType = UITypes.Any;
			screen.uiOpen = true;
			QuestDescriptorData upgrade = Data(QuestTypes.Upgrade, 5);
			upgrade.lot = new Lot { objectType = ShelfTypes.Tools, toolType = ToolTypes.Can };
			QuestDescriptorData buy = Data(QuestTypes.Buy, 5);
			buy.lot = new Lot { objectType = ShelfTypes.Seeds, fruitType = FruitTypes.Apple };
			QuestDescriptorData drag = Data(QuestTypes.Multiaction, 5);
			drag.multiactionStarted = false;
			MultiactionController multiaction = null;
			GuiWindowManager window = null;
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				multiaction = go.AddComponent<MultiactionController>();
				window = go.AddComponent<GuiWindowManager>();
				window.targetWindow = new GameObject("window").transform;
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questLimit = -1;
				customer.questSettings = Array.ConvertAll(new[] { screen, upgrade, buy, drag }, d => Settings(Descriptor(go, d)));
			});
			Frames(5);

			window.Open();
			window.Close();
			Assert.Equal(1, manager.GetQuest(0).timesToCompleteCounter);

			GameEvent upgraded = new GameEvent(GameEventTypes.Upgrade, GameEventCategories.Upgrade, GameEventThrow.ApplyActionSuccessful);
			upgraded.lot = new Lot { objectType = ShelfTypes.Tools, toolType = ToolTypes.Can };
			Fire(upgraded);
			// Only the upgrade of the Can on the Tools shelf matches. The Hoe upgrade leaves the
			// counter at 1.
			upgraded.lot = new Lot { objectType = ShelfTypes.Tools, toolType = ToolTypes.Hoe };
			Fire(upgraded);
			Assert.Equal(1, manager.GetQuest(1).timesToCompleteCounter);

			GameEvent bought = new GameEvent(GameEventTypes.Buy, GameEventCategories.Buy);
			// groupCount 2 makes one matching Apple seed purchase count 2. The Cherry purchase
			// that follows adds nothing.
			bought.lot = new Lot { objectType = ShelfTypes.Seeds, fruitType = FruitTypes.Apple, groupCount = 2 };
			bought.components = Fruit(FruitTypes.Apple);
			Fire(bought);
			bought.components = Fruit(FruitTypes.Cherry);
			Fire(bought);
			Assert.Equal(2, manager.GetQuest(2).timesToCompleteCounter);

			// Turning multiaction on and then off counts one multiaction for the quest.
			multiaction.isMultiaction = true;
			multiaction.isMultiaction = false;
			Assert.Equal(1, manager.GetQuest(3).timesToCompleteCounter);
		}

		[Fact]
		public void ASaleOfferThatComesBackStillPaysOneProduct()
		{
			QuestDescriptorData data = Data(QuestTypes.Sale);
			data.salePrice = 30;
			data.lot = new Lot { objectType = ShelfTypes.Seeds, fruitType = FruitTypes.Apple };
			BaseQuest quest = Offer(data).GetQuest(0);

			// Starting the quest a second time should not add another product prize to the shared
			// data, so exactly one product prize remains.
			quest.Start();
			quest.Start();
			Assert.Single(data.prizes, p => p.prizeType == PrizeTypes.Product);
		}

		[Fact]
		public void UnlockQuestCountsTheUnlockOfItsLotBoughtInTheShop()
		{
			// The mandatory lots manager is reset so that lots left over from other tests play no
			// part.
			ShopService.instance.mandatoryLotsManager.Reset();
			Lot hoe = new Lot { objectType = ShelfTypes.Tools, toolType = ToolTypes.Hoe, locked = true };
			QuestDescriptorData data = Data(QuestTypes.UnlockShopLot, 2);
			// The quest's lot is a separate Lot built from hoe, which has locked set.
			data.lot = new Lot(hoe);
			QuestManager manager = Scene(go =>
			{
				TutorialTests.ToolShelf(go, new ProductBuyDescriptor { name = "Hoe", title = "Hoe", price = 10, unlockPrice = 20, unlockCurrency = CurrencyTypes.Money, lot = hoe });
				go.AddComponent<TriggerQuestRenderer>();
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questSettings = new[] { Settings(Descriptor(go, data)) };
			});
			// Money is set to 50 so the unlock price of 20 can be paid, leaving 30 after the
			// unlock click.
			Level.progressData.money = 50;
			Frames(1);
			// The lot is added after one frame, and five more frames then let the quest be offered
			// before the clicks.
			ShopLot lot = ShopService.instance.shopManager.AddLot(ShelfTypes.Tools, new Lot(hoe));
			Frames(5);
			BaseQuest quest = manager.GetQuest(0);

			UICamera.Click(lot.shopItem.gameObject);
			Assert.False(lot.lockedLot);
			Assert.Equal(30, Level.progressData.money);
			Assert.Equal(1, quest.timesToCompleteCounter);
			// Unlocked, a click buys the hoe, which is no unlock.
			UICamera.Click(lot.shopItem.gameObject);
			Assert.True(ShopService.instance.shopManager.transaction.isOpen);
			Assert.Equal(1, quest.timesToCompleteCounter);
		}

		private static QuestDescriptorData Achievement(AchievementTypes type, int counter)
		{
			// An Achievement quest completed at counter units of its type, titled with the type's
			// name.
			QuestDescriptorData data = Data(QuestTypes.Achievement);
			data.achievementType = type;
			data.achievementCounter = counter;
			// The title is the enum name, so the popup label can be compared with strings such as
			// "Gather_X_Fruits".
			data.title = type.ToString();
			return data;
		}

		private static void Harvest(FruitTypes fruit)
		{
			// A ripe-fruit plant event naming the fruit as both its target and its single
			// component.
			GameEvent ripe = new GameEvent(GameEventTypes.RepinFruitReady, GameEventCategories.Plant, GameEventThrow.ApplyActionSuccessful);
			ripe.targetFruitType = fruit;
			ripe.components = Fruit(fruit);
			Fire(ripe);
		}

		[Fact]
		public void FinishedAchievementsPopUpOneAtATime()
		{
			AchievementQuestRenderer renderer = null;
			GuiAchievementManager window = null;
			QuestManager manager = Scene(go =>
			{
				GuiService.instance.guiManager = go.AddComponent<GuiManager>();
				go.AddComponent<SoundManager>();
				renderer = go.AddComponent<AchievementQuestRenderer>();
				renderer.achievementQuestItem = Filled<AchievementQuestItem>(new GameObject("achievement"));
				GameObject panel = new GameObject("achievement panel");
				// The panel's show animation is a 0.5 second clip under the name the achievement
				// window plays.
				panel.AddComponent<Animation>().clip = new AnimationClip { name = "panel.achievement.show", length = 0.5f };
				window = go.AddComponent<GuiAchievementManager>();
				window.targetWindow = panel.transform;
				window.targetPanel = panel.AddComponent<UIPanel>();
				AchievementQuestCustomer customer = go.AddComponent<AchievementQuestCustomer>();
				customer._uid = 3;
				// Gather two fruits, gather one vegetable, and earn 100 money. Apple and Cherry
				// are fruits and Tomato a vegetable, as Scene sets them.
				customer.questSettings = Array.ConvertAll(new[] { Achievement(AchievementTypes.Gather_X_Fruits, 2), Achievement(AchievementTypes.Gather_X_Vegetables, 1), Achievement(AchievementTypes.Earn_X_Money, 100) }, a => Settings(Descriptor(go, a)));
			});
			Frames(5);
			AchievementsProgress progress = GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress;

			// Apple and Tomato give the fruit achievement a progress of 1 of 2, while the Tomato
			// alone finishes the vegetable one.
			Harvest(FruitTypes.Apple);
			Harvest(FruitTypes.Tomato);
			Assert.Equal(1, progress.achievements[AchievementTypes.Gather_X_Fruits].progress);
			Assert.False(progress.achievements[AchievementTypes.Gather_X_Fruits].completed);
			Harvest(FruitTypes.Cherry);
			Frames(2);
			Assert.True(progress.achievements[AchievementTypes.Gather_X_Fruits].completed);
			Assert.True(progress.achievements[AchievementTypes.Gather_X_Vegetables].completed);
			Assert.True(window.isOpened);
			// Both achievements are finished, but only the fruit popup is shown first.
			Assert.Equal("Gather_X_Fruits", renderer.achievementQuestItem.labelTitle.text);

			// After 35 frames of 0.1, the first popup has closed and its label still reads the
			// fruit title. Only after 20 more frames is the vegetable popup opened.
			Frames(35, 0.1f);
			Assert.False(window.isOpened);
			Assert.Equal("Gather_X_Fruits", renderer.achievementQuestItem.labelTitle.text);
			Frames(20, 0.1f);
			Assert.True(window.isOpened);
			Assert.Equal("Gather_X_Vegetables", renderer.achievementQuestItem.labelTitle.text);

			// The money achievement follows the level's money as it is earned.
			Assert.False(progress.achievements[AchievementTypes.Earn_X_Money].completed);
			Level.progressData.money += 100;
			Assert.True(progress.achievements[AchievementTypes.Earn_X_Money].completed);
		}

		private static QuestCustomer MainCustomer(GameObject go, params QuestSettings[] settings)
		{
			QuestCustomer main = go.AddComponent<QuestCustomer>();
			// The main customer has uid 0, an empty descriptor list, and sends its quests to the
			// trigger renderer.
			main._uid = 0;
			main._questDescriptors = new List<QuestDescriptor>();
			main.questRendererType = QuestRendererTypes.TriggerQuestRenderer;
			main.questSettings = settings;
			return main;
		}

		private static QuestDescriptorData MainTask(GameEventTypes type)
		{
			QuestDescriptorData data = Trigger(type);
			// A trigger task flagged as the level's base quest.
			data.isBaseQuest = true;
			return data;
		}

		[Fact]
		public void SideQuestGroupsFollowTheMainQuestAndBreakOnItsRestart()
		{
			QuestCustomer main = null;
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				// The second main task appears after the first, but only once the condition finds
				// quest index 0 finished.
				QuestSettings second = Settings(Descriptor(go, MainTask(GameEventTypes.NeedSoil)));
				second.appearFromPrevious = true;
				SimpleQuestCondition afterFirst = go.AddComponent<SimpleQuestCondition>();
				afterFirst.previousQuestState = PreviousQuestState.AfterFinish;
				afterFirst.previousQuestIndexes = new[] { 0 };
				second.condition = afterFirst;
				main = MainCustomer(go, Settings(Descriptor(go, MainTask(GameEventTypes.FullCan))), second);
				ComposeNeighborQuestCustomer side = go.AddComponent<ComposeNeighborQuestCustomer>();
				side._uid = 1;
				side.questRendererType = QuestRendererTypes.TriggerQuestRenderer;
				side.questSettings = new QuestSettings[0];
				// Group 0 belongs to main quest index 0 and group 1 to index 1. Each allows one
				// quest with no interval, so a Weed quest comes with the first main quest and a
				// Drying quest with the second.
				side.questSettingsOrderedGroups = new[]
				{
					new QuestSettingsGroup { baseQuestIndex = 0, questLimit = 1, maxNormalTimeInterval = 0, normalQuestSettings = new[] { Settings(Descriptor(go, Trigger(GameEventTypes.Weed))) } },
					new QuestSettingsGroup { baseQuestIndex = 1, questLimit = 1, maxNormalTimeInterval = 0, normalQuestSettings = new[] { Settings(Descriptor(go, Trigger(GameEventTypes.Drying, 2))) } }
				};
			});
			Frames(8);
			Assert.Equal(GameEventTypes.FullCan, manager.GetQuest(0).data.gameEventType);
			BaseQuest weed = manager.GetQuest(1);
			Assert.Equal(GameEventTypes.Weed, weed.data.gameEventType);
			Assert.Equal(0, weed.groupIndex);

			// Firing Weed and then FullCan completes the first side quest and the first main
			// quest. The following frames bring the second main quest at index 2 and the Drying
			// quest at index 3.
			FireTrigger(GameEventTypes.Weed);
			FireTrigger(GameEventTypes.FullCan);
			Frames(6, 0.5f);
			BaseQuest secondMain = manager.GetQuest(2), drying = manager.GetQuest(3);
			Assert.Equal(QuestStates.Started, secondMain.state);
			Assert.Equal(GameEventTypes.Drying, drying.data.gameEventType);
			Assert.Equal(1, drying.groupIndex);

			FireTrigger(GameEventTypes.Drying);
			Assert.Equal(1, drying.timesToCompleteCounter);
			// The Drying quest has counted 1 of its 2 firings. When its main quest is broken and
			// restarted, the side quest should be marked breaked while the main quest starts
			// again.
			manager.GetQuest(2).Break();
			Frames(2);
			main.RestartQuest(secondMain);
			Frames(2);
			Assert.True(drying.questSettings.breaked);
			Assert.Equal(QuestStates.Started, secondMain.state);
		}

		[Fact]
		public void ComposeQuestIsDoneWhenItsTasksAreAndGivesTheirCrystals()
		{
			QuestDescriptorData parent = Data(QuestTypes.Compose);
			// The parent pays 3 crystals and the first child 2. The second child pays none, so the
			// total is 2 after the first task and 2 + 3 = 5 once the compose quest completes.
			parent.giveStars = true;
			parent.starsCount = 3;
			QuestDescriptorData first = Trigger(GameEventTypes.FullCan);
			first.giveStars = true;
			first.starsCount = 2;
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				QuestDescriptor compose = Descriptor(go, parent);
				compose.childQuests = new[] { Descriptor(go, first), Descriptor(go, Trigger(GameEventTypes.NeedSoil)) };
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questSettings = new[] { Settings(compose) };
			});
			Frames(5);
			ProfileProgressData profile = GameService.instance.gameProgress.profile.profileProgress.progressData;
			float crystals = profile.crystals;
			ComposeQuest quest = (ComposeQuest)manager.GetQuest(0);

			FireTrigger(GameEventTypes.FullCan);
			Frames(2);
			Assert.Equal(crystals + 2, profile.crystals);
			Assert.False(quest.completed);
			FireTrigger(GameEventTypes.NeedSoil);
			Frames(3);
			Assert.True(quest.completed);
			Assert.Equal(crystals + 5, profile.crystals);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void LevelRulesAreCheckedWhenTheMainQuestsAreDone(bool broken)
		{
			GameObject flow = new GameObject("workflow");
			// Adding GameWorkflow to an inactive object keeps Unity from running its Awake. The
			// component is only registered in GameService.
			flow.SetActive(false);
			GameService.instance.gameWorkflow = flow.AddComponent<GameWorkflow>();
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				MainCustomer(go, Settings(Descriptor(go, MainTask(GameEventTypes.FullCan))));
				TriggerQuestCustomer rules = go.AddComponent<TriggerQuestCustomer>();
				rules._uid = 1;
				QuestDescriptorData others = Data(QuestTypes.CompleteQuest);
				others.controlledQuestRenderers = new[] { QuestRendererTypes.TriggerQuestRenderer };
				rules.questLimit = -1;
				// Three rule quests follow the main quest: no yellow drying, no broken neighbour
				// quest, and completion of the quests shown by the trigger renderer.
				rules.questSettings = new[] { Settings(Descriptor(go, Data(QuestTypes.DryingYellow))), Settings(Descriptor(go, Data(QuestTypes.NoneBreakNeighbor))), Settings(Descriptor(go, others)) };
			});
			Frames(5);
			// The statistic flags are set after the quests start. Set to true, they keep the two
			// rule quests from completing when the main quest finishes. The CompleteQuest rule
			// completes in both cases.
			Level.statistic.dryingYellow = broken;
			Level.statistic.breakNeighborQuest = broken;
			BaseQuest main = manager.GetQuest(0), noDrying = manager.GetQuest(1), noBreak = manager.GetQuest(2), completeOthers = manager.GetQuest(3);
			Assert.Equal(QuestStates.Started, completeOthers.state);

			FireTrigger(GameEventTypes.FullCan);
			Frames(3);
			Assert.True(main.completed);
			Assert.Equal(!broken, noDrying.completed);
			Assert.Equal(!broken, noBreak.completed);
			Assert.True(completeOthers.completed);
		}

		[Fact]
		public void ConditionsHoldAQuestBackUntilTheyAreMet()
		{
			Can can = null;
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				// The NeedSoil quest needs quest 0 started and, through Not, an elapsed time
				// beyond the 2f interval.
				SimpleQuestCondition started = go.AddComponent<SimpleQuestCondition>();
				started.previousQuestState = PreviousQuestState.AfterStart;
				started.previousQuestIndexes = new[] { 0 };
				TimeIntervalQuestCondition early = go.AddComponent<TimeIntervalQuestCondition>();
				early.intervalMaxValue = 2f;
				ComposeQuestCondition notEarly = go.AddComponent<ComposeQuestCondition>();
				notEarly.operation = QuestConditionOperations.Not;
				notEarly.operand_1 = early;
				ComposeQuestCondition both = go.AddComponent<ComposeQuestCondition>();
				both.operation = QuestConditionOperations.And;
				both.operand_1 = started;
				both.operand_2 = notEarly;
				QuestSettings later = Settings(Descriptor(go, Trigger(GameEventTypes.NeedSoil)));
				later.appearFromPrevious = true;
				later.condition = both;
				can = TutorialTests.Tool<Can>("can");
				can.capacity = 3;
				QuestSettings whenFull = Settings(Descriptor(go, Trigger(GameEventTypes.Weed)));
				whenFull.appearFromPrevious = true;
				// CurrentQuestCondition is looked up by name in the quest manager's assembly and
				// added as a component, then cast to BaseQuestCondition.
				whenFull.condition = (BaseQuestCondition)go.AddComponent(typeof(QuestManager).Assembly.GetType("CurrentQuestCondition"));
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questLimit = -1;
				customer.questSettings = new[] { Settings(Descriptor(go, Trigger(GameEventTypes.FullCan))), later, whenFull };
			});
			// After 1.5 of time only quest 0 exists. After another 1.5 (3 in all, past the 2f
			// interval) the NeedSoil quest appears.
			Frames(3, 0.5f);
			Assert.NotNull(manager.GetQuest(0));
			Assert.Null(manager.GetQuest(1));
			Frames(3, 0.5f);
			Assert.Equal(GameEventTypes.NeedSoil, manager.GetQuest(1).data.gameEventType);
			Assert.Null(manager.GetQuest(2));
			// Filling the can to its capacity of 3 lets the Weed quest appear within the next
			// frames.
			can.filled = 3;
			Frames(3, 0.5f);
			Assert.Equal(GameEventTypes.Weed, manager.GetQuest(2).data.gameEventType);
		}

		[Fact]
		public void RandomQuestAsksForAFruitThatSellsForItsTargetAndPaysAFifthMore()
		{
			QuestDescriptorData data = Data(QuestTypes.Action);
			data.action = Basket(ActionTypes.Sell);
			data.productType = ProductTypes.SimpleFruit;
			data.randomQuest = true;
			// The target is 30 money. The customer chooses among Cherry and Apple, listed as the
			// random fruits.
			data.randomQuestTargetMoney = 30;
			data.productComponents = Fruit(FruitTypes.Any);
			data.prizes.Add(new Prize { prizeType = PrizeTypes.Currency, prizeCurrencyType = CurrencyTypes.Money });
			QuestManager manager = Scene(go =>
			{
				go.AddComponent<TriggerQuestRenderer>();
				ShopRandomLots lots = go.AddComponent<ShopRandomLots>();
				lots._rndFruitTypes = new List<FruitTypes> { FruitTypes.Cherry, FruitTypes.Apple };
				RandomQuestCustomer customer = go.AddComponent<RandomQuestCustomer>();
				customer._uid = 1;
				customer.randomQuestAppearTime = 0f;
				customer.questRendererType = QuestRendererTypes.TriggerQuestRenderer;
				customer.questSettings = new[] { Settings(Descriptor(go, data)) };
			});
			// Prices are set after the scene loads but before any frame runs, so they are in place
			// when the customer picks. At 100, Cherry is above the target; at 10, Apple fits.
			ShopService.instance.priceManager.productsToSell = new[]
			{
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Cherry, price = 100 },
				new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Apple, price = 10 }
			};
			Frames(5);
			BaseQuest quest = manager.GetQuest(0);
			Assert.Equal(FruitTypes.Apple, quest.data.randomQuestProductComponents[0].componentType);
			// 30 / 10 = 3 apples are asked, and the money prize is 30 × 1.2 = 36.
			Assert.Equal(3, quest.data.timesToComplete);
			Assert.Equal(36, quest.data.prizes[0].amount);
			Assert.Equal(QuestStates.Started, quest.state);
		}

		[Fact]
		public void InboxQuestWaitsInABoxUntilOpened()
		{
			QuestDescriptorData data = Trigger(GameEventTypes.FullCan);
			data.hasInboxState = true;
			data.inboxDueTime = 10f;
			// The prefab is created before the scene loads, so the inbox renderer can build its
			// box items from it.
			Host.CreatePrefab("inbox.quest.item.prefab", p => p.AddComponent<InboxQuestItem>());
			InboxQuestRenderer inbox = null;
			QuestManager manager = Scene(go =>
			{
				inbox = Filled<InboxQuestRenderer>(go);
				TriggerQuestCustomer customer = go.AddComponent<TriggerQuestCustomer>();
				customer._uid = 1;
				customer.questRendererType = QuestRendererTypes.InboxQuestRenderer;
				customer.questSettings = new[] { Settings(Descriptor(go, data)) };
			});
			Frames(5);
			BaseQuest quest = manager.GetQuest(0);
			Assert.Equal(QuestStates.Inbox, quest.state);
			InboxQuestItem box = inbox.inboxTable.GetComponentInChildren<InboxQuestItem>();
			Assert.Same(quest, box.quest);

			// Delivering OnOpenQuest to the box should start the quest and hide the box within two
			// frames, well before the 10 inboxDueTime.
			UICamera.Deliver(box.gameObject, "OnOpenQuest");
			Frames(2);
			Assert.Equal(QuestStates.Started, quest.state);
			Assert.False(box.gameObject.activeSelf);
		}

		[Fact]
		public void LevelIsCompleteWhenEveryChosenStateHasFinished()
		{
			// The flag lives in the shared GameService, so it is cleared first.
			GameService.instance.isLevelCompleted = false;
			TimeState[] states = { Add<TimeState>("first"), Add<TimeState>("second") };
			foreach (TimeState state in states)
				state.gameEvents = new GameEvent[0];
			QuestLevelCompleteController controller = Add<QuestLevelCompleteController>("level complete");
			controller.controlledStates = states;
			Frames(1);

			// Completing only the first of the two controlled states leaves the level incomplete.
			// Completing the second sets the flag.
			states[0].ForceComplete();
			Assert.False(GameService.instance.isLevelCompleted);
			states[1].ForceComplete();
			Assert.True(GameService.instance.isLevelCompleted);
		}

		[Fact]
		public void QuestPanelListsTheMainQuestTasksAndRunsTheStarBar()
		{
			// The task row prefab from which the panel builds one row per task of the main quest.
			Host.CreatePrefab("base.panel.quest.task.prefab", p =>
			{
				Filled<PanelQuestTask>(p);
				p.AddComponent<UIButtonMessage>();
			});
			BasePanelQuestRenderer panel = null;
			QuestManager manager = Scene(go =>
			{
				LevelGui();
				go.AddComponent<GuiBaseQuestManager>().targetWindow = new GameObject("panel window").transform;
				new GameObject("ControllerHUD");
				go.AddComponent<TriggerQuestRenderer>();
				panel = go.AddComponent<BasePanelQuestRenderer>();
				GameObject item = new GameObject("panel item");
				item.AddComponent<PanelQuestItemDataModel>();
				panel.basePanelQuestItem = Filled<BasePanelQuestItem>(item);
				panel.basePanelQuestItem.starsController = Filled<StarsStatisticController>(new GameObject("stars"));
				QuestDescriptor main = MainQuest(go, GameEventTypes.FullCan, GameEventTypes.NeedSoil);
				// Three star times of 10 each. After 12 frames of 1, the gold star has shrunk
				// below scale 1 while the silver star still shows at showStarScale.
				main.data.starRelativeTimes = new[] { 10f, 10f, 10f };
				// Huan is the person who should give the panel background "huan_with_contur".
				main.data.personCustomer = PersonCustomerTypes.Huan;
				MainCustomer(go, Settings(main)).additionalQuestRendererType = QuestRendererTypes.None;
			});
			Frames(5);
			Assert.True(GuiService.instance.guiManager.guiBaseQuestManager.isOpened);
			BasePanelQuestItem item = panel.basePanelQuestItem;
			PanelQuestTask[] rows = item.tableTasks.GetComponentsInChildren<PanelQuestTask>();
			Assert.Equal(2, rows.Length);
			Assert.Same(((ComposeQuest)manager.GetQuest(0)).cachedChildQuests[1], rows[1].baseQuest);
			Assert.Equal("0/1", rows[0].labelStatistic.text);
			Assert.Equal("huan_with_contur", item.spriteBackground.spriteName);

			Frames(12, 1f);
			Assert.True(item.starsController.goldStar.transform.localScale.x < 1f);
			Assert.Equal(item.starsController.showStarScale, item.starsController.silverStar.transform.localScale);
			// The row label updates from "0/1" to "1/1" as soon as the trigger fires, without
			// waiting for a frame.
			FireTrigger(GameEventTypes.FullCan);
			Assert.Equal("1/1", rows[0].labelStatistic.text);
		}

		/// <summary>
		/// A neighbour whose sprite plays each of its clips once in a fifth of a second.
		/// </summary>
		private static Neighbor Neighbour(GameObject parent)
		{
			GameObject go = new GameObject("neighbour");
			go.transform.parent = parent.transform;
			Neighbor neighbour = go.AddComponent<Neighbor>();
			// The animation library lives on the neighbour's own object.
			neighbour.sprite = go.AddComponent<tk2dAnimatedSprite>();
			neighbour.sprite.anim = go.AddComponent<tk2dSpriteAnimation>();
			string[] clips = { "putBox", "comeBackForBox", "comeBackForBoxReverse", "takeBoxHappy", "takeBoxAngry" };
			// Each clip name is the neighbour's prefix plus the clip and ".0". Two frames at 10
			// fps take 2 / 10 = 0.2 seconds, played once.
			neighbour.sprite.anim.clips = Array.ConvertAll(clips, c => new tk2dSpriteAnimationClip
			{
				name = neighbour.prefix + c + ".0", fps = 10f, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once,
				frames = new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() }
			});
			return neighbour;
		}

		[Fact]
		public void NeighbourPutsABoxThatTakesGoodsWhileItsOrderRunsAndLeavesAngryOnABreak()
		{
			Host.CreatePrefab("gui.tips.neighbor.box.short.prefab", p =>
			{
				NeighborQuestShortTips tips = Filled<NeighborQuestShortTips>(p);
				// Filled gives _cachedTransform a child object, so the field is set back to null
				// after filling.
				Set(tips, "_cachedTransform", null);
				// The money and crystal switcher sits on the prefab root next to the tips.
				tips.swPrize = Filled<UIMoneyCrystalsSwitcher>(p);
			});
			// The box prefab comes from the prize tests.
			QuestPrizesTests.BoxPrefab("neighbor.quests.box.prefab");
			QuestDescriptorData order = Order(FruitTypes.Apple, 2);
			order.prizes.Add(new Prize { prizeType = PrizeTypes.Currency, prizeCurrencyType = CurrencyTypes.Money, amount = 22 });
			NeighborQuestRenderer renderer = null;
			QuestManager manager = Scene(go =>
			{
				LevelGui();
				renderer = Filled<NeighborQuestRenderer>(go);
				// One neighbour, one box on the DOWN side, and index 0 allowed for both.
				renderer.neighbors = new[] { Neighbour(go) };
				renderer.boxes = new[] { new BoxDescriptor { side = Sides.DOWN } };
				renderer.allowedIndexes = new List<int> { 0 };
				renderer.allowedNeighborIndexes = new List<int> { 0 };
				NeighborQuestCustomer customer = go.AddComponent<NeighborQuestCustomer>();
				customer._uid = 2;
				customer.questSettings = new[] { Settings(Descriptor(go, order)) };
			});
			// The automatic prize pays the sell price of the two apples: 2 x 7.5.
			ShopService.instance.priceManager.productsToSell = new[] { new ProductSellDescriptor { toolType = ToolTypes.Basket, fruitType = FruitTypes.Apple, price = 7.5f } };
			// The order list read before the order starts takes it in when it starts.
			Assert.Empty(renderer.actionQuests);
			Frames(5);
			ActionQuest quest = (ActionQuest)manager.GetQuest(0);
			Assert.Same(quest, Assert.Single(renderer.actionQuests));
			// CanRender is false while the neighbour's order runs. Ten frames of 0.1 then let the
			// neighbour place its box, which is bound to the order.
			Assert.False(renderer.CanRender());
			Frames(10, 0.1f);
			NeighborQuestItem box = renderer.GetComponentInChildren<NeighborQuestItem>();
			Assert.Same(quest, box.quest);
			Assert.Same(quest, ((NeighborBoxActionController)box.putFruitState.actionController).quest);
			Assert.Equal("15", renderer.GetComponentsInChildren<NeighborQuestShortTips>(true)[0].labelMoneyPrize.text);

			GameEvent put = new GameEvent(GameEventCategories.Action, Basket(ActionTypes.PutFruit), true);
			put.components = Fruit(FruitTypes.Apple);
			// A put with no target controller leaves the counter at 0. Only a put aimed at the
			// box's own action controller counts.
			Fire(put);
			Assert.Equal(0, quest.timesToCompleteCounter);
			put.targetActionController = box.putFruitState.actionController;
			Fire(put);
			Assert.Equal(1, quest.timesToCompleteCounter);

			// Breaking the order should mark the level statistic, hide the box and let the
			// renderer take a new order.
			quest.Break();
			Frames(10, 0.1f);
			Assert.True(Level.statistic.breakNeighborQuest);
			Assert.False(box.gameObject.activeSelf);
			Assert.True(renderer.CanRender());
		}
	}
}
