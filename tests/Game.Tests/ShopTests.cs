/*
 * Drives the shop end to end in a built roof scene. Each test calls World to build the scene with
 * a price list and starting money and crystals, and may then call Launch so ShopLauncher fills the
 * shelves. It then acts through clicks, key presses and direct calls, and checks money, crystals,
 * sounds, shelves and what lands under the roof object. Lots are found by value, so a freshly
 * built Lot with the same fields finds the launched one. The order World, Launch, then Buy and Put
 * matters, because each step uses objects the step before it made.
 */
using System.Collections.Generic;
using System.Linq;
using Service;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The shop as a roof scene holds it: ShopManager with its PriceManager, ShopRenderer, one ShopShelf
	/// (UITable) per tab, GuiManager with GuiShopManager and GuiDispatcher (the roof), the shop item prefab;
	/// ShopLauncher fills the shelves once the roof's positions have loaded.
	/// </summary>
	public class ShopTests : GameTest
	{
		/// <summary>
		/// Set by World on each scene load. Tests query this shop component for lots, transactions,
		/// statistics and group upgrades.
		/// </summary>
		private ShopManager _manager;
		/// <summary>
		/// The tools and seeds shelves built by World. Tests compare item parents, the active shelf
		/// and scrolling against them.
		/// </summary>
		private ShopShelf _tools;
		private ShopShelf _seeds;
		private GuiShopManager _gui;
		private GameObject _roof;
		/// <summary>
		/// Marker for the seeds shelf. Its 'new' child is expected to turn on once a seeds lot is
		/// added at runtime.
		/// </summary>
		private ShopShelfNotificationRenderer _marker;
		/// <summary>
		/// Optional test-specific scene content. It runs at the end of the scene setup, after the
		/// shop and GUI exist. When left null, nothing extra is built.
		/// </summary>
		private System.Action _build;
		/// <summary>
		/// When true, World skips resetting the mandatory lots, so counts bought earlier carry into
		/// the next shop.
		/// </summary>
		private bool _keepBought;
		/// <summary>
		/// Filled by the handler attached in the constructor. Tests expect one entry per paid
		/// purchase, not one per placed item.
		/// </summary>
		private List<GameEvent> _buyEvents = new List<GameEvent>();

		/// <summary>
		/// Short path to the current level's progress data, where the level's money lives.
		/// </summary>
		private static LevelProgressData level
		{
			get { return GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData; }
		}

		private static ProfileProgressData profile
		{
			get { return GameService.instance.gameProgress.profile.profileProgress.progressData; }
		}

		/// <summary>
		/// Builds a price entry whose lot comes from Lot for the shelf. The icon name is the
		/// product name plus '_icon', which tests later read as 'Hoe_icon', or 'Hoe_icon_d' when
		/// the item is unaffordable.
		/// </summary>
		private static ProductBuyDescriptor Pbd(string name, ShelfTypes shelf, float price, CurrencyTypes currency = CurrencyTypes.Money, int groupCount = 1)
		{
			return Pbd(name, Lot(shelf, groupCount), price, currency);
		}

		private static ProductBuyDescriptor Pbd(string name, Lot lot, float price, CurrencyTypes currency = CurrencyTypes.Money)
		{
			ProductBuyDescriptor pbd = new ProductBuyDescriptor();
			pbd.name = pbd.title = name;
			pbd.price = price;
			pbd.currency = currency;
			pbd.iconName = name + "_icon";
			pbd.lot = lot;
			return pbd;
		}

		/// <summary>
		/// Builds a lot that sets only the type matching its shelf: a tool for Tools, Tomato for
		/// Seeds, none otherwise. The same arguments always give the same field values, and Find
		/// relies on that.
		/// </summary>
		private static Lot Lot(ShelfTypes shelf, int groupCount = 1, ToolTypes tool = ToolTypes.Hoe)
		{
			Lot lot = new Lot();
			lot.objectType = shelf;
			lot.groupCount = groupCount;
			lot.toolType = shelf == ShelfTypes.Tools ? tool : ToolTypes.None;
			lot.fruitType = shelf == ShelfTypes.Seeds ? FruitTypes.Tomato : FruitTypes.None;
			lot.decorType = DecorTypes.None;
			return lot;
		}

		/// <summary>
		/// Adds a named child holding a label. It fills the label slots of shop items, tips and
		/// dialogs.
		/// </summary>
		private static UILabel Label(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<UILabel>();
		}

		private static UISprite Sprite(GameObject parent, string name, string sprite)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			UISprite s = go.AddComponent<UISprite>();
			s.spriteName = sprite;
			return s;
		}

		/// <summary>
		/// The roof scene's shop with the given price list; money and crystals as given.
		/// </summary>
		private void World(float money, float crystals, params ProductBuyDescriptor[] pbds)
		{
			// Mandatory lot counts start fresh on every World call unless _keepBought is set. That
			// lets a second World in one test keep what was bought.
			if (!_keepBought)
			{
				ShopService.instance.mandatoryLotsManager.Reset();
			}
			ShopService.instance.shopRenderer = null;
			// Money goes to the level and crystals to the profile. A RoofManager added by _build
			// can still replace the money, as the HUD test does by ending up with 40.
			level.money = money;
			profile.crystals = crystals;
			// The template every shop item is cloned from. Its sprites start as 'icon',
			// 'coins_gui', 'lock' and 'back'. Tests later see these swapped for the currency, the
			// lock state or an '_d' variant.
			Host.CreatePrefab("shop.item.prefab", go =>
			{
				go.AddComponent<BoxCollider>();
				go.AddComponent<MouseDispatcher>();
				ShopItem item = go.AddComponent<ShopItem>();
				item.title = Label(go, "title");
				item.price = Label(go, "price");
				item.count = Label(go, "count");
				item.icon = Sprite(go, "icon", "icon");
				item.iconCurrency = Sprite(go, "currency", "coins_gui");
				item.spriteLocked = Sprite(go, "locked", "lock");
				item.spriteBackground = Sprite(go, "back", "back");
			});
			// Each product gets a prefab named '<name> Prefab', which is what a bought item is
			// cloned from. So 'Hoe' appears under the roof as 'Hoe Prefab(Clone)'.
			foreach (ProductBuyDescriptor pbd in pbds)
			{
				Host.CreatePrefab(pbd.name + " Prefab", go =>
				{
					go.AddComponent<MouseDispatcher>();
					go.AddComponent<MouseFollowingController>();
				});
			}
			// Everything in this callback is the scene's content and exists only once the scene
			// has loaded. That is why _build is called here and not before World.
			Host.LoadScene("roof", () =>
			{
				new GameObject("camera").AddComponent<Camera>().tag = "MainCamera";
				new GameObject("sound").AddComponent<SoundManager>();
				new GameObject("effects").AddComponent<EffectManager>().effects = new EffectDescriptor[0];
				_marker = new GameObject("marker.seeds").AddComponent<ShopShelfNotificationRenderer>();
				_marker.shelfType = ShelfTypes.Seeds;
				_marker.notification = Child<Transform>(_marker.gameObject, "new");
				FruitFamilySettings vegetables = new FruitFamilySettings();
				vegetables.family = FruitFamilyTypes.Vegetable;
				vegetables.fruits.Add(FruitTypes.Tomato);
				new GameObject("fruits").AddComponent<FruitSettingsManager>().fruitFamilySettings.Add(vegetables);
				_roof = new GameObject("roof");
				// Bought items are expected to be parented under this roof object. Put indexes its
				// children and tests count them.
				new GameObject("gui.dispatcher").AddComponent<GuiDispatcher>().roof = _roof;
				// Chained assignment: it sets the GuiManager's shop manager and keeps the same
				// GuiShopManager in _gui.
				_gui = new GameObject("gui").AddComponent<GuiManager>().guiShopManager = new GameObject("gui.shop").AddComponent<GuiShopManager>();
				GameObject shop = new GameObject("shop");
				PriceManager priceManager = shop.AddComponent<PriceManager>();
				priceManager.productsToBuy = pbds;
				priceManager.productsToSell = new ProductSellDescriptor[0];
				_manager = shop.AddComponent<ShopManager>();
				// Three shelf types are listed and a ShopShelf is built for each. Only tools and
				// seeds get fields and tabs.
				_manager.shelfs = new ShelfTypes[] { ShelfTypes.Tools, ShelfTypes.Seeds, ShelfTypes.Stock };
				_manager.priceManager = priceManager;
				shop.AddComponent<ShopRenderer>();
				_tools = Shelf(ShelfTypes.Tools);
				_seeds = Shelf(ShelfTypes.Seeds);
				Shelf(ShelfTypes.Stock);
				_gui.tabController = new GameObject("tabs").AddComponent<ShopTabController>();
				// Only the tools tab activates on start, so the tools shelf is the active one
				// until another tab is clicked.
				_gui.tabController.tabs = new ShopTab[] { Tab(_tools, true), Tab(_seeds, false) };
				if (_build != null)
				{
					_build();
				}
			});
			Frames(80);
		}

		/// <summary>
		/// Builds one shelf object: a table layout and a notification manager next to the
		/// ShopShelf, whose draggable panel is assigned here.
		/// </summary>
		private static ShopShelf Shelf(ShelfTypes type)
		{
			GameObject go = new GameObject("shelf." + type);
			go.AddComponent<UITable>();
			go.AddComponent<NotificationManager>();
			ShopShelf shelf = go.AddComponent<ShopShelf>();
			shelf.shelfType = type;
			shelf.uiDraggablePanel = go.AddComponent<UIDraggablePanel>();
			return shelf;
		}

		/// <summary>
		/// Builds a tab tied to one shelf and to the tab controller. It reads _gui, so it may only
		/// run after _gui is set inside the scene setup.
		/// </summary>
		private ShopTab Tab(ShopShelf shelf, bool activateOnStart)
		{
			GameObject go = new GameObject("tab." + shelf.shelfType);
			go.AddComponent<MouseDispatcher>();
			ShopTab tab = go.AddComponent<ShopTab>();
			tab.tabController = _gui.tabController;
			tab.shopShelf = shelf;
			tab.activateOnStart = activateOnStart;
			tab.uiPanel = go.AddComponent<UIPanel>();
			tab.checkbox = new GameObject("check").AddComponent<UICheckbox>();
			tab.scrollArea = go.transform;
			tab.scrollController = go.AddComponent<ScrollController>();
			return tab;
		}

		/// <summary>
		/// ShopLauncher puts the lots on the shelves (after the roof's positions have loaded) and the items
		/// draw themselves at the end of the frame.
		/// </summary>
		private void Launch(params LaunchDescriptor[] descriptors)
		{
			// Flags the roof's positions as loaded before the launcher is added, so the condition
			// the launcher waits on is already met.
			GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver._loaded = true;
			ShopLauncher launcher = Add<ShopLauncher>("launcher");
			launcher.launchDescriptors = descriptors;
			// Any exception the host logged during these frames fails the test.
			Frames(3);
			NoExceptions();
		}

		/// <summary>
		/// The player's click on the lot's shop item; the bought item starts following the mouse on the next frame.
		/// </summary>
		private static void Buy(ShopLot lot)
		{
			UICamera.Click(lot.shopItem.gameObject);
			Frames(1);
		}

		/// <summary>
		/// A click on the index-th item put on the roof (touch -1 puts it down, -2 takes the purchase back).
		/// </summary>
		private void Put(int index, int touchID = -1)
		{
			// Roof children are read by index. In the group test, each put item is followed by a
			// new child at the next index.
			UICamera.Click(_roof.transform.GetChild(index).gameObject, touchID);
			Frames(1);
		}

		private static void NoExceptions()
		{
			// Joins all logged exceptions into the failure message, so a single failed assert
			// shows every error.
			Assert.True(Host.exceptions.Count == 0, string.Join("\n", Host.exceptions));
		}

		/// <summary>
		/// Overload used for Launch arguments. A call of Shelf(type) with no lots still binds to
		/// the ShopShelf builder above, because C# prefers a method applicable in its normal form
		/// over a params method in its expanded form.
		/// </summary>
		private static LaunchDescriptor Shelf(ShelfTypes type, params Lot[] lots)
		{
			LaunchDescriptor d = new LaunchDescriptor();
			d.shelf = type;
			d.lots = lots;
			return d;
		}

		/// <summary>
		/// The names of the sounds played so far.
		/// </summary>
		private static List<string> Sounds()
		{
			// Reads the names of the one-shot clips the sound manager recorded. Tests compare
			// either the whole list or only its last entry.
			return GameService.instance.soundManager.audioSources.srcEvents.oneShots.Select(c => c.name).ToList();
		}

		private ShopLot Find(ShelfTypes shelf, Lot lot)
		{
			// FindLot gets a freshly built Lot, so the match is on the lot's values. It returns
			// null when no such lot is on the shelf, as the removal and multi-price tests show.
			return _manager.FindLot(shelf, lot);
		}

		public ShopTests()
		{
			// GameService.instance is reached statically and shared. The handler must therefore be
			// removed in Dispose, or later buys would still be added to this list.
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Buy] += _buyEvents.Add;
		}

		public override void Dispose()
		{
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Buy] -= _buyEvents.Add;
			base.Dispose();
		}

		[Fact]
		public void LauncherPutsEachLotOnItsShelfAsAnItem()
		{
			// 100 money and 0 crystals. The hoe costs 30 money and is affordable; the group of
			// three tomatoes costs 5 crystals and is not.
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30), Pbd("Tomato", ShelfTypes.Seeds, 5, CurrencyTypes.Crystals, 3));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)), Shelf(ShelfTypes.Seeds, Lot(ShelfTypes.Seeds, 3)));

			ShopItem hoe = Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools)).shopItem;
			ShopItem tomato = Find(ShelfTypes.Seeds, Lot(ShelfTypes.Seeds, 3)).shopItem;
			// A single lot shows an empty count and a group of three shows 'x3'. The currency
			// sprite is 'coins_gui' for money and 'crystal_gui' for crystals.
			Assert.Equal(new[] { "Hoe", "30", "", "Hoe_icon", "coins_gui" }, new[] { hoe.title.text, hoe.price.text, hoe.count.text, hoe.icon.spriteName, hoe.iconCurrency.spriteName });
			Assert.Equal(new[] { "Tomato", "5", "x3", "crystal_gui" }, new[] { tomato.title.text, tomato.price.text, tomato.count.text, tomato.iconCurrency.spriteName });
			Assert.Same(_tools.transform, hoe.transform.parent);
			Assert.Same(_seeds.transform, tomato.transform.parent);
			// The collider follows affordability: it is enabled for the hoe and disabled for the
			// tomato, which 0 crystals cannot pay for.
			Assert.True(hoe.collider.enabled);
			Assert.False(tomato.collider.enabled);
		}

		[Fact]
		public void BuyingAnItemSpawnsItUnderTheMouseAndPuttingItDownPaysForIt()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)));
			ShopLot lot = Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools));

			Buy(lot);
			// Buying only starts a transaction. The clone appears under the roof on the 'Flying'
			// layer, and money stays at 100 until the item is put down.
			Assert.Equal(new[] { "Buying" }, Sounds());
			Assert.True(_manager.transaction.isOpen);
			GameObject bought = _roof.transform.GetChild(0).gameObject;
			Assert.Equal("Hoe Prefab(Clone)", bought.name);
			Assert.Equal(LayerMask.NameToLayer("Flying"), bought.layer);
			Assert.Equal(100f, level.money);

			// Putting the item down closes the transaction and takes the price (100 - 30 = 70). It
			// raises one Buy event and counts one sale, and the placed item stays under the roof.
			Put(0);
			Assert.False(_manager.transaction.isOpen);
			Assert.Equal(70f, level.money);
			Assert.Single(_buyEvents);
			Assert.Equal(1, _manager.GetStatistic(Lot(ShelfTypes.Tools)));
			Assert.Equal(1, _roof.transform.childCount);
		}

		[Fact]
		public void AGroupSpawnsEachItemWhereTheLastWasPutAndIsPaidOnce()
		{
			const int groupCount = 3;
			World(100, 0, Pbd("Pot", ShelfTypes.Tools, 30, CurrencyTypes.Money, groupCount));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools, groupCount)));

			Buy(Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools, groupCount)));
			// Each put spawns the group's next item while money stays at 100. With 3 in the group,
			// the roof holds 1, 2, then 3 children before each put.
			for (int i = 1; i <= groupCount; i++)
			{
				Assert.Equal(i, _roof.transform.childCount);
				Assert.Equal(100f, level.money);
				Put(i - 1);
			}
			Assert.Equal(groupCount, _roof.transform.childCount);
			Assert.False(_manager.transaction.isOpen);
			// The whole group is paid once, 100 - 30 = 70, with a single Buy event but a statistic
			// of 3 items.
			Assert.Equal(70f, level.money);
			Assert.Single(_buyEvents);
			Assert.Equal(groupCount, _manager.GetStatistic(Lot(ShelfTypes.Tools, groupCount)));
		}

		[Fact]
		public void RightClickTakesThePurchaseBackForNothing()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)));
			ShopLot lot = Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools));
			List<Lot> cancelled = new List<Lot>();
			ShopService.instance.onCancelBuy += cancelled.Add;
			try
			{
				Buy(lot);
				// Touch -2 cancels. The clone is removed, money and Buy events are untouched, and
				// onCancelBuy fires once. No transaction is left open, so the lot can be bought
				// again.
				Put(0, -2);
			}
			finally
			{
				ShopService.instance.onCancelBuy -= cancelled.Add;
			}
			Assert.Equal(0, _roof.transform.childCount);
			Assert.False(_manager.transaction.isOpen);
			Assert.Equal(100f, level.money);
			Assert.Empty(_buyEvents);
			Assert.Single(cancelled);
			Assert.True(lot.Buy());
		}

		[Theory]
		[InlineData(20f, false)]
		[InlineData(100f, true)]
		public void BuyingIsRefusedWithoutMoneyOrWhileAnItemIsBeingPlaced(float money, bool placing)
		{
			// A second, cheaper lot at 10, told apart from the hoe only by its tool type. It lets
			// the placing case open a transaction without touching the hoe.
			Lot can = Lot(ShelfTypes.Tools, 1, ToolTypes.Can);
			World(money, 0, Pbd("Hoe", ShelfTypes.Tools, 30), Pbd("Can", can, 10));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools), can));
			// With 100 money the hoe is affordable, so in this case the refusal comes from the
			// open transaction of the can being placed.
			if (placing)
			{
				Buy(Find(ShelfTypes.Tools, can));
			}
			int placed = _roof.transform.childCount;

			// A refusal leaves the roof and the money as they were. Short of money, 'CantBuy'
			// plays; during placing, no sound is added after the can's 'Buying'.
			Assert.False(Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools)).Buy());
			Assert.Equal(placed, _roof.transform.childCount);
			Assert.Equal(money, level.money);
			Assert.Equal(placing ? new[] { "Buying" } : new[] { "CantBuy" }, Sounds());
		}

		[Fact]
		public void ItemPriceTurnsRedAndIconsGreyWhenMoneyFallsShort()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)));
			ShopItem item = Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools)).shopItem;
			// With 100 money against a price of 30, the price label uses colorAllow.
			Assert.Equal(item.colorAllow, item.price.color);

			// Money changes are reflected without waiting a frame. At 20, below the price of 30,
			// the label uses the disallow colour and the sprites get '_d'; at exactly 30 the item
			// counts as affordable again.
			level.money = 20;
			Assert.Equal(item.colorDisallow, item.price.color);
			Assert.Equal(new[] { "Hoe_icon_d", "back_d" }, new[] { item.icon.spriteName, item.spriteBackground.spriteName });

			level.money = 30;
			Assert.Equal(item.colorAllow, item.price.color);
			Assert.Equal(new[] { "Hoe_icon", "back" }, new[] { item.icon.spriteName, item.spriteBackground.spriteName });
		}

		[Fact]
		public void ALockedLotShowsItsUnlockPriceAndIsUnlockedForIt()
		{
			ProductBuyDescriptor hoe = Pbd("Hoe", ShelfTypes.Tools, 30);
			// The unlock price is paid in crystals, apart from the lot's money price: 8 crystals
			// less 5 leaves 3.
			hoe.unlockPrice = 5;
			World(100, 8, hoe);
			Lot locked = Lot(ShelfTypes.Tools);
			locked.locked = true;
			Launch(Shelf(ShelfTypes.Tools, locked));
			ShopLot lot = Find(ShelfTypes.Tools, locked);
			Assert.True(lot.shopItem.spriteLocked.gameObject.activeSelf);
			Assert.Equal(new[] { "5", "crystal_gui" }, new[] { lot.shopItem.price.text, lot.shopItem.iconCurrency.spriteName });
			List<ShopLot> unlocked = new List<ShopLot>();
			ShopService.instance.onUnlockLot += unlocked.Add;
			try
			{
				// Clicking a locked item unlocks it instead of buying. No clone appears and money
				// stays at 100. The item then shows its 30 money price with the lock sprite
				// hidden.
				UICamera.Click(lot.shopItem.gameObject);
			}
			finally
			{
				ShopService.instance.onUnlockLot -= unlocked.Add;
			}
			Assert.Equal(3f, profile.crystals);
			Assert.Equal(100f, level.money);
			Assert.False(lot.lockedLot);
			Assert.Equal(new[] { lot }, unlocked);
			Assert.Equal(0, _roof.transform.childCount);
			Assert.False(lot.shopItem.spriteLocked.gameObject.activeSelf);
			Assert.Equal(new[] { "30", "coins_gui" }, new[] { lot.shopItem.price.text, lot.shopItem.iconCurrency.spriteName });
		}

		[Fact]
		public void TheUCheatUnlocksEveryLockedLot()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30), Pbd("Tomato", ShelfTypes.Seeds, 5));
			Lot hoe = Lot(ShelfTypes.Tools), tomato = Lot(ShelfTypes.Seeds);
			hoe.locked = tomato.locked = true;
			Launch(Shelf(ShelfTypes.Tools, hoe), Shelf(ShelfTypes.Seeds, tomato));
			// The global cheat flag is saved and restored around the key press so it does not
			// carry into other tests.
			bool cheats = GameService.enableCheats;
			GameService.enableCheats = true;
			Child<GUIText>(null, "cheats").gameObject.AddComponent<CheatsController>();
			Frames(1);
			// U is held for one frame and then released.
			Input.SetKey(KeyCode.U, true);
			Frames(1);
			Input.SetKey(KeyCode.U, false);
			GameService.enableCheats = cheats;
			// Locked lots on both shelves are unlocked, and nothing is charged.
			Assert.All(new[] { Find(ShelfTypes.Tools, hoe), Find(ShelfTypes.Seeds, tomato) }, lot => Assert.False(lot.lockedLot || lot.shopItem.spriteLocked.gameObject.activeSelf));
			Assert.Equal(100f, level.money);
		}

		[Fact]
		public void QuestPrizesAddLockAndRemoveLots()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30), Pbd("Tomato", ShelfTypes.Seeds, 5));
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)));
			// The seeds marker starts off because no seeds lot is on sale yet.
			Assert.False(_marker.notification.gameObject.activeSelf);

			// A lot added at runtime gets its item after a frame and turns the seeds marker on.
			_manager.AddLots(new[] { Lot(ShelfTypes.Seeds) });
			Frames(1);
			ShopLot tomato = Find(ShelfTypes.Seeds, Lot(ShelfTypes.Seeds));
			Assert.Equal("Tomato", tomato.shopItem.title.text);
			Assert.True(_marker.notification.gameObject.activeSelf);

			// Locking shows at once through the lock sprite, with no frame in between.
			_manager.LockLots(new[] { Lot(ShelfTypes.Seeds) }, true);
			Assert.True(tomato.shopItem.spriteLocked.gameObject.activeSelf);

			// Kept before removal. Unity's overloaded == reports a destroyed object as null, and
			// the check after the frame relies on that.
			GameObject item = tomato.shopItem.gameObject;
			_manager.RemoveLots(new[] { Lot(ShelfTypes.Seeds) });
			Frames(1);
			Assert.True(item == null);
			Assert.Null(Find(ShelfTypes.Seeds, Lot(ShelfTypes.Seeds)));
			// The removed ShopLot still exists in this variable, and its update callback is
			// expected to be cleared.
			Assert.Null(tomato.onDataUpdate);
			NoExceptions();
		}

		[Fact]
		public void AGroupUpgradeLotIsCountedOnceAndOnlyWhileOnSale()
		{
			// A group upgrade lot at level L2 with count 2. The copy named unpriced is at L1, and
			// no price entry exists for it.
			Lot upgrade = Lot(ShelfTypes.Tools, 1, ToolTypes.None);
			upgrade.groupUpgrade = true;
			upgrade.upgradeLevel = UpgradeLevel.L2;
			upgrade.count = 2;
			Lot unpriced = new Lot(upgrade);
			unpriced.upgradeLevel = UpgradeLevel.L1;
			World(100, 0, Pbd("Upgrade", new Lot(upgrade), 30));
			Launch(Shelf(ShelfTypes.Tools, upgrade));

			// A quest prize tops the lot up and offers a level that has no price.
			_manager.AddLots(new[] { new Lot(upgrade), unpriced });
			// Adding the same lot again adds to its count, 2 + 2 = 4. The unpriced L1 copy is left
			// off the shelf, so groupUpgrades holds L2 once and the counter is 1.
			Assert.Equal(4, Find(ShelfTypes.Tools, upgrade).count);
			Assert.Null(Find(ShelfTypes.Tools, unpriced));
			Assert.Equal(new[] { UpgradeLevel.L2 }, _manager.groupUpgrades.Select(l => l.upgradeLevel));
			Assert.Equal(1, _manager.minGroupLevelCounter);

			// Once the only group upgrade is removed, the list is empty and the minimum level
			// falls back to None.
			_manager.RemoveLots(new[] { upgrade });
			Assert.Empty(_manager.groupUpgrades);
			Assert.Equal(UpgradeLevel.None, _manager.minGroupUpgradeLevel);
		}

		[Theory]
		[InlineData(ShelfTypes.Tools, 80f)]
		[InlineData(ShelfTypes.Stock, 100f)]
		public void LimitedLotsRunOutAndWhatWasBoughtIsNotOfferedAgain(ShelfTypes shelf, float moneyLeft)
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 10));
			Lot limited = Lot(ShelfTypes.Tools);
			limited.count = 3;
			// Runs on the Tools shelf and on the Stock shelf. The expected money shows that Tools
			// charges 10 per item (100 - 20 = 80) and Stock charges nothing.
			Launch(Shelf(shelf, limited));
			ShopLot lot = Find(shelf, limited);
			Buy(lot);
			Put(0);
			Buy(lot);
			Put(1);
			// Two bought out of three leaves a count of 1.
			Assert.Equal(1, lot.count);
			Assert.Equal(moneyLeft, level.money);

			// The next level's shop offers the same three, less the two already bought.
			_keepBought = true;
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 10));
			Launch(Shelf(shelf, limited));
			lot = Find(shelf, limited);
			// The remaining count survives the new scene because _keepBought skipped the reset.
			// Buying the last one leaves 0, and a further Buy is refused with 'CantBuy'.
			Assert.Equal(1, lot.count);
			Buy(lot);
			Put(0);
			Assert.Equal(0, lot.count);
			Assert.False(lot.Buy());
			Assert.Equal("CantBuy", Sounds().Last());
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void AMultiPriceLotIsPricedByTheItemsPlacedAndGoneAfterItsLastPrice(int placed)
		{
			ProductBuyDescriptor pot = Pbd("Pot", ShelfTypes.Tools, 0);
			pot._isMultiPrice = true;
			// Prices by position: 10 for the first, 20 for the second.
			pot._multiprices = new List<float> { 10, 20 };
			// Objects named as clones of the pot prefab are put in the scene before the shop
			// starts, one per placed item.
			_build = () =>
			{
				for (int i = 0; i < placed; i++)
					new GameObject("Pot Prefab(Clone)").AddComponent<MouseDispatcher>();
			};
			World(100, 0, pot);
			Lot limited = Lot(ShelfTypes.Tools);
			limited.count = 5;
			Launch(Shelf(ShelfTypes.Tools, limited));
			ShopLot lot = Find(ShelfTypes.Tools, limited);
			// Two placed objects use up both prices, so the lot is not on the shelf at all.
			if (placed == 2)
			{
				Assert.Null(lot);
				return;
			}

			// One placed object selects the second price, 20, and the buy then costs that: 100 -
			// 20 = 80.
			Assert.Equal("20", lot.shopItem.price.text);
			Buy(lot);
			Put(0);
			Assert.Equal(80f, level.money);
		}

		[Fact]
		public void TabClickShowsItsShelfAndScrollMovesItOneItem()
		{
			World(100, 0, Pbd("Hoe", ShelfTypes.Tools, 30));
			ShopTab[] tabs = _gui.tabController.tabs;
			// The tools tab activates on start, so its shelf is active before any click.
			Assert.Same(_tools, _gui.activeShopShelf);

			// Clicking the seeds tab makes its shelf active, checks only its checkbox, disables
			// the other tab's panel and plays 'ButtonClicked'.
			UICamera.Click(tabs[1].gameObject);
			Assert.Same(_seeds, _gui.activeShopShelf);
			Assert.Equal(new[] { false, true }, new[] { tabs[0].checkbox.isChecked, tabs[1].checkbox.isChecked });
			Assert.False(tabs[0].uiPanel.enabled);
			Assert.Equal("ButtonClicked", Sounds().Last());

			// A forward scroll moves the active shelf's cursor by one item. Ten frames of 0.05 s
			// pass before the cursor and position are checked.
			UICamera.Deliver(tabs[1].gameObject, "OnForwardScroll");
			Frames(10, 0.05f);
			Assert.Equal(1, _seeds.cursor);
			Assert.Equal(-129f, _seeds.transform.localPosition.x, 3);
		}

		/// <summary>
		/// A HUD entry: a label plus a ProfileData of the given type.
		/// </summary>
		private static ProfileData Hud(ProfileDataTypes type)
		{
			GameObject go = new GameObject("hud." + type);
			go.AddComponent<UILabel>();
			ProfileData data = go.AddComponent<ProfileData>();
			data.type = type;
			return data;
		}

		[Fact]
		public void TheLevelStartsWithItsMoneyAndTheHudFollowsMoneyCrystalsAndMoneyBox()
		{
			ProfileData[] hud = null;
			_build = () =>
			{
				hud = new[] { Hud(ProfileDataTypes.ProfileMoney), Hud(ProfileDataTypes.ProfileStars), Hud(ProfileDataTypes.ProfileMoneyBox) };
				// The roof manager's start money, 40, replaces the 100 given to World.
				new GameObject("roof.manager").AddComponent<RoofManager>().startMoney = 40;
				new GameObject("player").AddComponent<Player>();
			};
			// Set before World, so the money box label starts at 7.
			profile.moneyBox = 7;
			World(100, 2);
			Assert.Equal(40f, level.money);
			Assert.Same(hud[0], GameService.instance.moneyProfileData);
			Assert.Same(hud[1], GameService.instance.crystalsProfileData);
			Assert.Equal(new[] { "40", "2", "7" }, hud.Select(d => d.label.text));

			// 40 - 14.6 = 25.4 is shown as '25'. Crystals become 2 + 3 = 5 and the money box 7 +
			// 10 = 17. The labels follow without waiting a frame.
			level.money -= 14.6f;
			profile.crystals += 3;
			profile.moneyBox += 10;
			Assert.Equal(new[] { "25", "5", "17" }, hud.Select(d => d.label.text));
		}

		[Fact]
		public void AQuestFinishedInItsStarTimeGivesItsCrystals()
		{
			// Starting with 4 crystals, a quest that gives stars adds its starsCount of 3 (4 + 3 =
			// 7). With giveStars off, nothing is added.
			World(0, 4);
			QuestDescriptorData data = new QuestDescriptorData();
			data.giveStars = true;
			data.starsCount = 3;
			QuestsService.S_GiveCrystals(new BuyQuest(1, data, QuestCustomerTypes.Base), false);
			Assert.Equal(7f, profile.crystals);
			data.giveStars = false;
			QuestsService.S_GiveCrystals(new BuyQuest(2, data, QuestCustomerTypes.Base), false);
			Assert.Equal(7f, profile.crystals);
		}

		[Fact]
		public void PricesAreLookedUpByLotAndFruits()
		{
			// A single-fruit sell entry priced at 2, and a salad entry matched by its component
			// fruits.
			ProductSellDescriptor tomato = new ProductSellDescriptor();
			tomato.toolType = ToolTypes.Basket;
			tomato.fruitType = FruitTypes.Tomato;
			tomato.price = 2;
			ProductSellDescriptor salad = new ProductSellDescriptor();
			salad.toolType = ToolTypes.Basket;
			salad.hasComponents = true;
			salad.components = new[] { FruitTypes.Tomato, FruitTypes.Cucumber };
			World(0, 0, Pbd("TomatoSeed", ShelfTypes.Seeds, 5), Pbd("Hoe", ShelfTypes.Tools, 30));
			PriceManager prices = ShopService.instance.priceManager;
			// Assigned after World, directly on the price manager the service exposes.
			prices.productsToSell = new[] { tomato, salad };

			// 'TomatoSeed' gives the prefab name 'Tomato Seed Prefab' and 'Hoe' gives 'Hoe
			// Prefab'. A group of 2 has no entry, so the lookup takes the group count into
			// account.
			Assert.Equal("Tomato Seed Prefab", prices.FindBuyDescriptor(Lot(ShelfTypes.Seeds)).prefabName);
			Assert.Equal("Hoe Prefab", prices.FindBuyDescriptor(Lot(ShelfTypes.Tools)).prefabName);
			Assert.Null(prices.FindBuyDescriptor(Lot(ShelfTypes.Tools, 2)));
			Assert.Same(tomato, prices.FindSellDescriptor(ToolTypes.Basket, FruitTypes.Tomato));
			// Component matching is expected to ignore order and repeats, and to fail once a fruit
			// outside the components appears.
			Assert.Same(salad, prices.FindSellDescriptor(ToolTypes.Basket, new List<FruitTypes> { FruitTypes.Cucumber, FruitTypes.Tomato, FruitTypes.Tomato }));
			Assert.Null(prices.FindSellDescriptor(ToolTypes.Basket, new List<FruitTypes> { FruitTypes.Tomato, FruitTypes.Apple }));
			// The single price is 2 for the tomato and 0 for the cucumber, which has no sell entry
			// of its own.
			Assert.Equal(new[] { 2f, 0f }, new[] { prices.GetProductSinglePrice(FruitTypes.Tomato), prices.GetProductSinglePrice(FruitTypes.Cucumber) });
		}

		[Fact]
		public void RandomQuestsPickFromTheShopsRandomFruits()
		{
			// Only fruit types are given. The service is expected to build one Seeds lot per type,
			// in the given order, and to return the same list on each access.
			_build = () => new GameObject("random.lots").AddComponent<ShopRandomLots>()._rndFruitTypes = new List<FruitTypes> { FruitTypes.Tomato, FruitTypes.Cucumber };
			World(0, 0);
			List<Lot> lots = ShopService.instance.shopRandomLots.rndLots;
			Assert.Equal(new[] { FruitTypes.Tomato, FruitTypes.Cucumber }, lots.Select(l => l.fruitType));
			Assert.All(lots, l => Assert.Equal(ShelfTypes.Seeds, l.objectType));
			Assert.Same(lots, ShopService.instance.shopRandomLots.rndLots);
		}

		/// <summary>
		/// The lock as the roof's prefab holds it: the key's dialog, and a state graph that shows its locked
		/// area on the field until InstallTool with the key opens it and hides the area.
		/// </summary>
		[Theory]
		[InlineData(false, "Buy key for 10     ?", 5f)]
		[InlineData(true, "Complete quest Empty to get key.", 15f)]
		public void ALockOffersItsKeyForCrystalsOrNamesTheQuestThatGivesItAndTheBoughtKeyOpensIt(bool locked, string text, float crystalsLeft)
		{
			// A hidden key lot for the ladder lock. The locked flag decides whether the key is
			// offered for crystals or only named as a quest prize.
			Lot key = Lot(ShelfTypes.Tools, 1, ToolTypes.KeyLadder_1);
			key.hidden = true;
			key.locked = locked;
			GameObject lockObject = null;
			GFieldItem area = null;
			LadderAreaConditionState closed = null, open = null;
			_build = () =>
			{
				// Symbol code for the crystal sprite used in the dialog text.
				new GameObject("symbols").AddComponent<SpecialSymbols>().symbols = new List<SpecialSymbol> { new SpecialSymbol { code = "$crst$", spriteName = "crystal_small" } };
				GameObject grid = new GameObject("grid");
				grid.AddComponent<RawGFieldController>();
				GField field = grid.AddComponent<GField>();
				// 200 by 100 pixels in 10 columns and 2 rows gives cells of 20 by 50.
				field.pixelsWidth = 200; field.pixelsHeight = 100; field.columns = 10; field.rows = 2;
				field.center = new Vector3(100f, 50f);
				grid.AddComponent<GFieldController>();
				area = new GameObject("locked.area").AddComponent<GFieldItem>();
				area._itemType = RawGField.GameCellType.LockedArea;
				area._allowedOverlapped = new List<RawGField.GameCellType> { RawGField.GameCellType.Roof };
				area._disallowedOverlapped = new List<RawGField.GameCellType>();
				area.transform.position = new Vector3(55f, 65f);
				lockObject = new GameObject("lock");
				lockObject.AddComponent<MouseDispatcher>();
				ActionController actions = Child<ActionController>(lockObject, "lock.states");
				actions.workingPlaces = new Vector3[0];
				// The closed state accepts installing the key tool and moves on to open. On
				// activation, closed locks the area and open unlocks it.
				closed = State<LadderAreaConditionState>(actions.gameObject, "locked");
				closed.availableAction = new AvailableAction(ActionTypes.InstallTool, ToolTypes.KeyLadder_1, ToolTypes.None);
				closed.lockAreasOnActivate = new[] { area.gameObject };
				closed.unlockAreasOnActivate = new GameObject[0];
				open = State<LadderAreaConditionState>(actions.gameObject, "opened");
				open.availableAction = new AvailableAction();
				open.lockAreasOnActivate = new GameObject[0];
				open.unlockAreasOnActivate = new[] { area.gameObject };
				closed.nextState = open;
				actions.stateManager = actions.gameObject.AddComponent<StateManager>();
				actions.stateManager.stateFlow = new AbstractState[] { closed, open };
				lockObject.AddComponent<BuyKeyDialogDefinition>();
				LockController lockController = lockObject.AddComponent<LockController>();
				lockController.lot = key;
				lockController.actionController = actions;
			};
			Host.CreatePrefab("gui.dialog.prefab", go =>
			{
				Dialog d = go.AddComponent<Dialog>();
				d.text = Label(go, "text");
				d.textOk = Label(go, "ok.text");
				d.textCancel = Label(go, "cancel.text");
				d.okButton = new GameObject("ok");
				d.cancelButton = new GameObject("cancel");
				d.dialogBackground = Sprite(go, "back", "");
			});
			// 15 crystals, with the key priced at 10 crystals.
			World(0, 15, Pbd("KeyLadder", key, 10, CurrencyTypes.Crystals));
			Launch(Shelf(ShelfTypes.Tools, key));
			RawGField cells = GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField;
			// The closed state is current from the start, so the area placed at (55, 65) has
			// already marked its cell as LockedArea.
			Assert.Equal(RawGField.GameCellType.LockedArea, cells[1, 2]);

			// Clicking the lock opens the key dialog.
			UICamera.Click(lockObject);
			GameObject dialog = GameObject.Find("gui.dialog.prefab(Clone)");
			UILabel label = dialog.GetComponent<Dialog>().text;
			Assert.Equal(text, label.text);
			// When the key can be bought, the text carries the crystal symbol as a sprite and a
			// cancel button is shown. When locked, there is neither.
			Assert.Equal(locked ? new string[0] : new[] { "crystal_small" }, label.GetComponentsInChildren<UISprite>().Select(s => s.spriteName));
			Assert.Equal(!locked, dialog.GetComponent<Dialog>().cancelButton.activeSelf);
			// OK closes the dialog. When buyable, it pays 15 - 10 = 5 and installs the key, which
			// opens the state, hides the area and turns its cell back to Roof. When locked,
			// nothing changes.
			UICamera.Deliver(dialog, "OnOk", dialog);
			Frames(1);
			Assert.True(dialog == null);
			Assert.Equal(crystalsLeft, profile.crystals);
			// The key is not placed on the roof.
			Assert.Equal(0, _roof.transform.childCount);
			Assert.False(lockObject.GetComponent<LockController>().dialogOpened);
			Assert.Same(locked ? closed : open, lockObject.GetComponentInChildren<StateManager>().currentState);
			Assert.Equal(locked, area.gameObject.activeSelf);
			Assert.Equal(locked ? RawGField.GameCellType.LockedArea : RawGField.GameCellType.Roof, cells[1, 2]);
			NoExceptions();
		}

		[Fact]
		public void HoveringAShopItemShowsItsTip()
		{
			Host.CreatePrefab("shop.item.tips", go =>
			{
				ShopItemTips tips = go.AddComponent<ShopItemTips>();
				tips.labelTitle = Label(go, "title");
				tips.labelTitleLevel = Label(go, "title.level");
				tips.labelLevel = Label(go, "level");
				tips.labelDescription = Label(go, "description");
				tips.labelTitlePrice = Label(go, "title.price");
				tips.labelPrice = Label(go, "price");
				tips.spriteIcon = Sprite(go, "icon", "");
				tips.spriteArrow = Sprite(go, "arrow", "");
			});
			ProductBuyDescriptor hoe = Pbd("Hoe", ShelfTypes.Tools, 30);
			// Level 2 of a maximum of 3 is shown as '2/3'.
			hoe.level = 2;
			hoe.maxLevel = 3;
			hoe.description = "Loosens the soil";
			hoe.iconShopItemName = "hoe_big";
			_build = () => new GameObject("multiaction").AddComponent<MultiactionController>();
			World(100, 0, hoe);
			Launch(Shelf(ShelfTypes.Tools, Lot(ShelfTypes.Tools)));
			GameObject item = Find(ShelfTypes.Tools, Lot(ShelfTypes.Tools)).shopItem.gameObject;
			// The anchor is a child of the item and becomes the parent of the tip.
			GameObject anchor = new GameObject("tips.anchor");
			anchor.transform.parent = item.transform;
			ShopItemDataModel model = item.AddComponent<ShopItemDataModel>();
			model.titleLevel = "Level";
			model.titlePrice = "Price";
			TipsController tips = item.AddComponent<TipsController>();
			tips.prefabName = "shop.item.tips";
			tips.parentObject = anchor.transform;
			Frames(1);

			// After hovering for 40 frames of 0.05 s, the tip is shown, filled from the price
			// entry and the data model's titles.
			UICamera.Deliver(item, "OnHover", true);
			Frames(40, 0.05f);
			ShopItemTips shown = (ShopItemTips)tips.cachedTips;
			Assert.True(shown.isShown);
			Assert.Equal(new[] { "Hoe", "Level", "2/3", "Loosens the soil", "Price", "30", "hoe_big" },
				new[] { shown.labelTitle.text, shown.labelTitleLevel.text, shown.labelLevel.text, shown.labelDescription.text, shown.labelTitlePrice.text, shown.labelPrice.text, shown.spriteIcon.spriteName });
		}

		[Fact]
		public void HoveringASeedBagShowsItsTipWhoseCountFollowsThePlanting()
		{
			Host.CreatePrefab("seed.tips", go =>
			{
				SeedTips tips = go.AddComponent<SeedTips>();
				tips.labelTitle = Label(go, "title");
				tips.labelSeedCount = Label(go, "count");
				tips.spriteIcon = Sprite(go, "icon", "");
				tips.spriteArrow = Sprite(go, "arrow", "");
			});
			GameObject bag = null;
			ActionController actions = null;
			AvailableAction plant = new AvailableAction(ActionTypes.UseTool, ToolTypes.Seed, ToolTypes.None);
			_build = () =>
			{
				new GameObject("multiaction").AddComponent<MultiactionController>();
				bag = new GameObject("seed.bag");
				bag.AddComponent<MouseDispatcher>();
				bag.AddComponent<SharedData>().lot = Lot(ShelfTypes.Seeds);
				actions = bag.AddComponent<ActionController>();
				actions.workingPlaces = new Vector3[0];
				ConditionState planting = State<ConditionState>(bag, "planting");
				planting.availableAction = plant;
				// Planting completes after six uses. The tip shows how many uses remain.
				planting.countOfTimesToComplete = 6;
				actions.stateManager = bag.AddComponent<StateManager>();
				actions.stateManager.stateFlow = new AbstractState[] { planting };
				SeedDataModel model = bag.AddComponent<SeedDataModel>();
				model.titleSeed = "Tomato seeds";
				model.spriteIconName = "tomato_seeds";
				model.useState = planting;
				TipsController tips = bag.AddComponent<TipsController>();
				tips.prefabName = "seed.tips";
				// The anchor sits two levels below the bag.
				tips.parentObject = Child<Transform>(Child<Transform>(bag, "tips.parent").gameObject, "tips.anchor");
			};
			World(0, 0);

			UICamera.Deliver(bag, "OnHover", true);
			Frames(40, 0.05f);
			SeedTips shown = (SeedTips)bag.GetComponent<TipsController>().cachedTips;
			Assert.True(shown.isShown);
			Assert.Equal(new[] { "Tomato seeds", "6", "tomato_seeds" }, new[] { shown.labelTitle.text, shown.labelSeedCount.text, shown.spriteIcon.spriteName });
			// One planting action succeeds, and the shown count drops from 6 to 5 without another
			// hover.
			Assert.True(actions.ApplyAction(plant, null));
			Assert.Equal("5", shown.labelSeedCount.text);
			NoExceptions();
		}

		[Fact]
		public void AQuestThatLocksTheShopUnlocksItWhenItEnds()
		{
			World(0, 0);
			QuestDescriptorData data = new QuestDescriptorData();
			data.lockShop = true;
			data.timesToComplete = 2;
			BuyQuest quest = new BuyQuest(1, data, QuestCustomerTypes.Base);
			// Prepared twice with timesToComplete of 2. The shop GUI is expected to be locked
			// afterwards, and unlocked once the quest is forced complete.
			quest._CustomPrepareToStart();
			quest._CustomPrepareToStart();
			Assert.True(_gui.locked);
			quest.ForceComplete();
			Assert.False(_gui.locked);
		}

		[Theory]
		[InlineData(PackTypes.Small, 3, false)]
		[InlineData(PackTypes.Large, 6, true)]
		public void ABoughtSeedPackIsSetUpForItsFruitFilledAndCountedOnce(PackTypes pack, int seeds, bool staged)
		{
			// Per the test data, small packs hold 3 seeds and large ones 6. The price of 2 is
			// charged per seed.
			Lot lot = Lot(ShelfTypes.Seeds);
			lot.packType = pack;
			ProductBuyDescriptor tomato = Pbd("TomatoSeed", lot, 2);
			tomato.autoSetup = true;
			// Prefab named to match the descriptor name 'TomatoSeed', as the price lookup test
			// shows.
			Host.CreatePrefab("Tomato Seed Prefab", go =>
			{
				go.AddComponent<MouseDispatcher>();
				go.AddComponent<MouseFollowingController>();
				Seed seed = go.AddComponent<Seed>();
				seed.actionController = go.AddComponent<ToolActionController>();
				seed.actionController.workingPlaces = new Vector3[0];
				seed.inboxState = State<AbstractState>(go, "inbox");
				seed.inhandsState = State<AbstractState>(go, "inhands");
				seed.seedSharedData = go.AddComponent<SharedData>();
				seed.seedSharedData.lot = new Lot();
				seed.seedDataModel = go.AddComponent<SeedDataModel>();
			});
			World(100, 0, tomato);
			Launch(Shelf(ShelfTypes.Seeds, lot));

			LevelStatisticManager statistic = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic;
			// Sums the Tomato entries in the level statistic. It is compared before and after the
			// buy to show the pack is counted once.
			System.Func<int> counted = () => statistic.seeds.Where(i => i.type == FruitTypes.Tomato).Sum(i => i.count);
			int before = counted();
			// On the staged path the bought pack goes through the stages (ContextService.InitFlow).
			if (staged)
				Add<ContextManager>("context");
			// dev is switched off only for the staged path, and is set back to true afterwards
			// either way.
			ContextService.dev = !staged;
			try
			{
				Buy(Find(ShelfTypes.Seeds, lot));
			}
			finally
			{
				ContextService.dev = true;
			}
			Seed bought = _roof.transform.GetChild(0).GetComponent<Seed>();
			Assert.Equal(FruitTypes.Tomato, bought.product);
			// The bought seed is set up for tomato and filled to the pack size.
			Assert.Equal(new[] { seeds, seeds }, new[] { bought.capacity, bought.filled });
			NoExceptions();
			// The seeds are already counted at the buy, before the pack is put down.
			Assert.Equal(before + seeds, counted());
			Put(0);
			// Paid when the pack is put down: 100 - 2 × 3 = 94 for small, 100 - 2 × 6 = 88 for
			// large.
			Assert.Equal(100f - 2 * seeds, level.money);
		}
	}
}
