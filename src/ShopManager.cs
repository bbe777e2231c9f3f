/*
 * Keeps the shop's data model: one Shelf per configured shelf type and a uid-keyed map of every
 * live ShopLot. AddLot either merges an incoming Lot's count into an existing lot or builds a new
 * ShopLot. It builds a new one only when the price manager has a buy descriptor and the mandatory
 * lots manager allows it, and then registers it with the shelf, the renderer, the uid map and the
 * group-upgrade tracking. RemoveLot undoes all of these registrations. Group-upgrade lots also
 * drive a lowest-level counter; when that counter reaches zero, the minimum is rebuilt and single
 * upgrades are pruned. _Init must have run, from _Awake or ComponentStageInit, before any lot
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shops manager.
/// </summary>
public class ShopManager : BaseBehaviour, IServiceStageInit 
{
	/// <summary>
	/// Shelf types that _Init builds a Shelf for; AddLot and FindLot refuse any other type with a
	/// warning.
	/// </summary>
	public ShelfTypes[] shelfs;

	public PriceManager priceManager;
	
	private ShopRenderer _shopRenderer;
	
	/// <summary>
	/// Next uid to hand out; it grows by one per created lot and is never reused.
	/// </summary>
	private int _lastUid;
	
	/// <summary>
	/// Every live lot by uid; RemoveLot returns false for a uid that is not here, so removing twice
	/// does nothing.
	/// </summary>
	private Dictionary<int, ShopLot> _lots;

	private Dictionary<ShelfTypes, Shelf> _shelfs;
	
	/// <summary>
	/// Running totals per Lot from UpdateStatistic, keyed by the Lot's own equality.
	/// </summary>
	private Dictionary<Lot, int> _lotStatistic = new Dictionary<Lot, int>();

	/// <summary>
	/// The single transaction shared by every purchase; only one can be open at a time.
	/// </summary>
	private ShopTransaction _singleTransaction;

	/// <summary>
	/// Lowest upgradeLevel among the group-upgrade lots, or None when no minimum is known; the
	/// counter holds how many of them sit at that level.
	/// </summary>
	private UpgradeLevel _minGroupUpgradeLevel;
	
	private int _minGroupLevelCounter;
	
	private List<Lot> _groupUpgrades;

	///////////////////////////////////////////////////////////
	//  INTERFACE
	///////////////////////////////////////////////////////////
		
	/// <summary>
	/// Gets or sets the shop renderer.
	/// </summary>
	/// <value>The shop renderer.</value>
	public ShopRenderer shopRenderer
	{
		get
		{
			// Lazily taken from ShopService; Init is guarded inside the renderer, so repeated
			// first uses are harmless. The setter skips Init.
			if (_shopRenderer == null)
			{
				_shopRenderer = Service.ShopService.instance.shopRenderer;
				_shopRenderer.Init();
			}
			return _shopRenderer;
		}
		
		set
		{
			_shopRenderer = value;
		}
	}

	public ShopTransaction transaction
	{
		get
		{
			return _singleTransaction;
		}
	}

	public List<Lot> groupUpgrades
	{
		get
		{
			if (_groupUpgrades == null)
			{
				_groupUpgrades = new List<Lot>();
			}
			return _groupUpgrades;
		}
	}

	public UpgradeLevel minGroupUpgradeLevel
	{
		get
		{
			return _minGroupUpgradeLevel;
		}
	}

	public int minGroupLevelCounter
	{
		get
		{
			return _minGroupLevelCounter;
		}
		
		set
		{
			_minGroupLevelCounter = value;
			// Reaching zero forgets the minimum and rescans the remaining group upgrades. Example:
			// levels 2, 2, 3 give min 2, counter 2; removing both level-2 lots drives the counter
			// to 0, and the rescan yields min 3, counter 1.
			if (_minGroupLevelCounter <= 0)
			{
				_minGroupLevelCounter = 0;
				_minGroupUpgradeLevel = UpgradeLevel.None;
				_RefreshMinGroupUpgradeLevel();
			}
		}
	}

	public void InitView()
	{
		// Only items on the GUI's active shelf get enabled colliders, so items on hidden shelves
		// take no clicks.
		foreach (ShopLot sLot in _lots.Values)
		{
			if (sLot.shopItem != null)
			{
				if (sLot.shopItem.shopShelf == Service.GuiService.instance.guiManager.guiShopManager.activeShopShelf)
				{
					sLot.shopItem.collider.enabled = true;
				}
				else
				{
					sLot.shopItem.collider.enabled = false;
				}
			}
		}
	}
	
	public ShopTransaction GetSingleTransaction(ProductBuyDescriptor descriptor, ShelfTypes shelfType)
	{
		// The same instance is returned every time. While it is open the result is null, so a
		// second purchase cannot start.
		if (_singleTransaction == null)
		{
			_singleTransaction = new ShopTransaction();
		}
		
		if (_singleTransaction.isOpen)
		{
			return null;
		}
		
		_singleTransaction.productBuyDescriptor = descriptor;
		_singleTransaction.shelfType = shelfType;
		_singleTransaction.groupCount = descriptor.lot.groupCount;
		
		return _singleTransaction;
	}

	public void UnlockAll()
	{
		foreach(Shelf sh in _shelfs.Values)
		{
			foreach(ShopLot sLot in sh.lots.Values)
			{
				sLot.lockedLot = false;
			}
		}
	}

	public void LockLots(Lot[] lockLots, bool isLocked)
	{
		// Each lot is looked up on the shelf named by its own objectType; unknown shelves or lots
		// are skipped silently.
		foreach (Lot lot in lockLots)
		{
			if (!_shelfs.ContainsKey(lot.objectType))
			{
				continue;
			}
			ShopLot tmpLot = null;	
			if (!_shelfs[lot.objectType].TryToGet(lot, out tmpLot))
			{
				continue;
			}
			tmpLot.lockedLot = isLocked;
		}
	}
	
	public void AddLots(Lot[] addedLots)
	{
		foreach(Lot lot in addedLots)
		{			
			// Shelf is taken from each lot's objectType, unlike the overload below.
			AddLot(lot.objectType, lot);
		}
	}
	
	// 1. Если пр-тов указанного типа нет - добавляем в список
	// 2. Если пр-т указанного типа есть - обновляем
	public void AddLots(ShelfTypes shelf, Lot[] addedLots)
	{
		foreach(Lot lot in addedLots)
		{			
			AddLot(shelf, lot);
		}
	}

	public ShopLot FindLot(ShelfTypes shelf, Lot lot)
	{
		if (!_shelfs.ContainsKey(shelf)) 
		{ 
			Debug.LogWarning(string.Format("'{0}' wasn't inited.", shelf));
			return null; 
		}

		Shelf tmpShelf = _shelfs[shelf];
		ShopLot tmpLot = null;
		// A lot missing from an existing shelf gives null without a warning.
		tmpShelf.TryToGet(lot, out tmpLot);
		return tmpLot;
	}
	
	public ShopLot AddLot(ShelfTypes shelf, Lot lot)
	{
		// A count of -1 means unlimited, so only 0 is rejected.
		if (lot.count == 0)
		{
			Debug.LogWarning(string.Format("[AddLot] can't add lot. Count := 0. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]", 
				lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
			return null;
		}
		
		if (!_shelfs.ContainsKey(shelf)) 
		{ 
			Debug.LogWarning(string.Format("'{0}' wasn't inited.", shelf));
			return null; 
		}
		
		Shelf tmpShelf = _shelfs[shelf];
		ShopLot tmpLot = null;
		// Set when a merge is refused; the existing lot is still returned unchanged.
		bool locked = false;
		if (tmpShelf.TryToGet(lot, out tmpLot))
		{
			// Unlimited lots ignore further additions. For a limited lot, counts add up: 3 on the
			// shelf plus 2 incoming gives 5. Adding an unlimited count or a different lock state
			// is refused.
			if (!tmpLot.isCountUnlimited)
			{
				if (lot.count == -1)
				{
					Debug.LogWarning(string.Format("[AddLot] can't add unlimited count of lot to limited. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]", 
				                            	lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
					locked = true;
				}
				if (tmpLot.lockedLot != lot.locked)
				{
					Debug.LogWarning(string.Format("[AddLot] shopLot.locked != lot.locked. Lot <-> [st:{0};fct:{1};ft:{2};tt:{3};dt:{4}]", 
					                               	lot.objectType, lot.factoryType, lot.fruitType, lot.toolType, lot.decorType));
					locked = true;
				}
				if (!locked)
				{
					tmpLot.count += lot.count;
				}
			}
		}
		else
		{
			ProductBuyDescriptor pbd = priceManager.FindBuyDescriptor(lot);
			// Without a buy descriptor nothing is created and null is returned.
			if (pbd != null)
			{
				tmpLot = new ShopLot();
				tmpLot.lot = lot;
				tmpLot.isCountUnlimited = lot.count == -1;
				tmpLot.count = lot.count;
				if (!Service.ShopService.instance.mandatoryLotsManager.CanBuy(tmpLot, pbd))
				{
					return null;
				}
				// The uid is taken only after the veto, so rejected lots consume none.
				tmpLot.uid = _lastUid++;
				// A mandatory lot is never added locked; this clears the flag on the caller's Lot
				// itself.
				if (lot.locked && Service.ShopService.instance.mandatoryLotsManager.IsMandatoryLot(lot))
				{
					lot.locked = false;
				}
				Service.ShopService.instance.mandatoryLotsManager.AddMandatoryLot(lot);
				tmpLot.lockedLot = lot.locked;
				tmpLot.productBuyDescriptor = pbd;
				// The shelf must be set before the renderer call, which looks the UI shelf up
				// through shopLot.shelf.shelfType.
				tmpLot.shelf = tmpShelf;
				tmpShelf.AddLot(tmpLot);
				shopRenderer.AddLot(tmpLot);
				_lots.Add(tmpLot.uid, tmpLot);
				_AddGroupUpgradeLot(lot);
			}
		}
		return tmpLot;
	}
	
	public void RemoveSingleUpgradesLot(Lot lot)
	{
		if (!_shelfs.ContainsKey(lot.objectType))
		{
			return;
		}
		
		Shelf tmpShelf = _shelfs[lot.objectType];
		ShopLot tmpLot = null;
		// The enum's numeric value; the loop walks down from the lot's own level to 1.
		int upLevel = System.Convert.ToInt32(lot.upgradeLevel);
		Lot newLot = new Lot(lot);
		newLot.toolType = Service.ToolTypes.Any;
		newLot.groupUpgrade = false;
		newLot.singleUpgrade = true;
		while (upLevel > 0)
		{
			newLot.upgradeLevel = (UpgradeLevel)upLevel;	
			upLevel--;
			if (!tmpShelf.TryToGet(newLot, out tmpLot))
			{
				continue;
			}
			tmpShelf.RemoveLot(tmpLot);
			RemoveLot(tmpLot);
			// After a hit the same level is tried again, so every duplicate at that level is
			// removed before moving on. Level 3 checks 3, 2, 1.
			upLevel++;
		}		
	}

	public void RemoveGroupUpgradesLot(Lot lot)
	{
		if (!_shelfs.ContainsKey(lot.objectType))
		{
			return;
		}
		
		Shelf tmpShelf = _shelfs[lot.objectType];
		ShopLot tmpLot = null;
		int upLevel = System.Convert.ToInt32(lot.upgradeLevel);
		Lot newLot = new Lot(lot);
		newLot.groupUpgrade = true;
		newLot.singleUpgrade = false;
		newLot.toolType = Service.ToolTypes.None;
		while (upLevel > 0)
		{
			// Unlike single upgrades, the lot's own level is excluded: level 3 checks 2, 1, 0.
			upLevel--;
			newLot.upgradeLevel = (UpgradeLevel)upLevel;
			if (!tmpShelf.TryToGet(newLot, out tmpLot))
			{
				continue;
			}
			tmpShelf.RemoveLot(tmpLot);
			RemoveLot(tmpLot);
		}
		// Forces the counter setter to reset the minimum and rescan what is left.
		minGroupLevelCounter = 0;
	}

	public void RemoveLots(Lot[] removedLots)
	{
		foreach(Lot lot in removedLots)
		{
			if (!_shelfs.ContainsKey(lot.objectType))
			{
				continue;
			}
			
			Shelf tmpShelf = _shelfs[lot.objectType];
			ShopLot tmpLot = null;
			if (!tmpShelf.TryToGet(lot, out tmpLot))
			{
				continue;
			}
			tmpShelf.RemoveLot(tmpLot);
			RemoveLot(tmpLot);
		}
	}
	
	public bool RemoveLot(ShopLot lot)
	{
		ShopItem uiItem = lot.shopItem;
		// A uid already gone means the lot was removed before, and nothing more is done.
		if (!_lots.ContainsKey(lot.uid))
		{
			return false;
		}
		_lots.Remove(lot.uid);
		lot.shelf.lots.Remove(lot.uid);
		// Hidden lots have no item; the renderer ignores a null item.
		shopRenderer.RemoveLot(uiItem);
		_RemoveGroupUpgradeLot(lot.lot);
		return true;
	}
	
	public void UpdateStatistic(Lot lot, int count)
	{
		if (!_lotStatistic.ContainsKey(lot))
		{
			_lotStatistic.Add(lot, count);
		}
		else
		{
			_lotStatistic[lot] += count;
		}
	}
	
	public int GetStatistic(Lot lot)
	{
		int count = 0;
		// Lots never counted report 0.
		if (!_lotStatistic.TryGetValue(lot, out count))
		{
			return 0;
		}
		return count;
	}
	
	/// <summary>
	/// Finds active shop shelf.
	/// </summary>
	/// <returns>The active shop shelf.</returns>
	public ShopShelf FindActiveShopShelf()
	{
		return shopRenderer.FindActiveShopShelf();
	}

	public bool CheckPrice(ProductBuyDescriptor pbd, bool isLockedLot)
	{
		float money = 0;
		// An unlock price of -1 marks a lot that cannot be unlocked with currency.
		if (isLockedLot && pbd.unlockPrice == -1f)
		{
			return false;
		}
		Service.CurrencyTypes currency = isLockedLot ? pbd.unlockCurrency : pbd.currency;
		float tmpPrice = isLockedLot ? pbd.unlockPrice : pbd.flexiblePrice;
		// Money is per level, crystals are profile-wide. Any other currency leaves the balance at
		// 0, so only a price of 0 or less passes. Example: price 50 against 40 money gives false.
		switch(currency)
		{
			case Service.CurrencyTypes.Money:
				money = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money;
				break;
				
			case Service.CurrencyTypes.Crystals:
				money = Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystals;
				break;
		}
		return tmpPrice <= money;
	}

	private void _Init()
	{
		// May run from both _Awake and ComponentStageInit; the null and key checks make a second
		// run harmless and ignore duplicate shelf types.
		if (_lots == null)
		{
			_lots = new Dictionary<int, ShopLot>();
		}
		if (_shelfs == null)
		{
			_shelfs = new Dictionary<ShelfTypes, Shelf>(shelfs.Length);
		}
		foreach (ShelfTypes sType in shelfs)
		{
			if (!_shelfs.ContainsKey(sType))
			{
				_shelfs.Add(sType, new Shelf(sType));
			}
		}
	}
	
	private void _AddGroupUpgradeLot(Lot lot)
	{
		if (!lot.groupUpgrade)
		{
			return;
		}
		groupUpgrades.Add(lot);
		_MinGroupUpgradeLevel(lot.upgradeLevel);
	}
	
	private void _RemoveGroupUpgradeLot(Lot lot)
	{
		if (!lot.groupUpgrade)
		{
			return;
		}
		groupUpgrades.Remove(lot);
		// Only removing a lot at the current minimum lowers the counter; the setter handles zero.
		if (_minGroupUpgradeLevel == lot.upgradeLevel)
		{
			minGroupLevelCounter--;
		}
	}
	
	private void _RefreshMinGroupUpgradeLevel()
	{
		// Relies on the setter having reset the minimum to None, so the scan starts fresh.
		foreach (Lot lot in groupUpgrades)
		{
			_MinGroupUpgradeLevel(lot.upgradeLevel);
		}
		if (groupUpgrades.Count == 0)
		{
			return;
		}
		// Prunes single upgrades up to the first remaining group upgrade's level, going through
		// the shop manager registered in ShopService.
		Service.ShopService.instance.shopManager.RemoveSingleUpgradesLot(_groupUpgrades[0]);
	}
	
	private void _MinGroupUpgradeLevel(UpgradeLevel toolUpgradeLevel)
	{
		// Uses the enum order: a lower level replaces the minimum with counter 1, an equal level
		// counts up, a higher level is ignored. Example: min 2, counter 1, then add 1 gives min 1,
		// counter 1.
		if (_minGroupUpgradeLevel == UpgradeLevel.None)
		{
			_minGroupUpgradeLevel = toolUpgradeLevel;
			_minGroupLevelCounter = 1;
		}
		else if (_minGroupUpgradeLevel > toolUpgradeLevel)
		{
			_minGroupUpgradeLevel = toolUpgradeLevel;
			_minGroupLevelCounter = 1;
		}
		else if (_minGroupUpgradeLevel == toolUpgradeLevel)
		{
			_minGroupLevelCounter++;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void _Awake()
	{
		base._Awake();
		Service.ShopService.instance.shopManager = this;
		if (priceManager == null)
		{
			// Falls back to a PriceManager on the same GameObject.
			priceManager = GetComponent<PriceManager>();
		}
		_Init();
	}
	
	protected override void _Start() 
	{
		base._Start();

		if (priceManager != null)
		{
			// Init runs in Start, after every Awake has run.
			priceManager.Init();
		}
		else
		{
			Debug.LogWarning("[ShopManager.Awake] priceManager := null");
		}
	}

	public void ServiceStageInit()
	{
		Service.ShopService.instance.shopManager = this;
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();
		// Same fallback as _Awake for the staged start-up path.
		if (priceManager == null)
		{
			priceManager = GetComponent<PriceManager>();
		}
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();
		_Init();
	}
}
