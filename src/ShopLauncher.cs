/*
 * Sets up the shop at startup and models what it sells. ShopLauncher copies pack capacities into
 * the price manager, waits until the roof position saver reports it has loaded, then gives each
 * LaunchDescriptor's lots to the shop manager and builds the view. Lot describes one product by
 * shelf category and type fields and compares lots with Any wildcards. ShopLot wraps a lot with
 * its price descriptor, stock count and buy and update callbacks, and Shelf stores ShopLots keyed
 * by uid. ShopTransaction tracks a purchase that is opened, advanced one spawned object per step
 * up to groupCount, then closed or rolled back; while the shop manager's transaction is open,
 * ShopLot.Buy refuses.
 */
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class ShopLauncher : BaseBehaviour, IServiceStageInit
{
	public LaunchDescriptor[] launchDescriptors;

	/// <summary>
	/// Backing list for unlockedOnStart, filled by _InitUnlockedOnStart and hidden in the
	/// inspector.
	/// </summary>
	[HideInInspector] public List<Lot> _unlockedOnStart;
	private List<Lot> _cachedRndLots;
	/// <summary>
	/// Set as soon as _InitLots starts, so _Update does not start the setup again after
	/// ComponentStageInit or an earlier frame has run it.
	/// </summary>
	private bool _executed;

	public bool executeOnFirstFrame = true;

	public int smallPackCapacity = 3;
	public int largePackCapacity = 6;

	/// <summary>
	/// Creates an empty list on first read, so callers never get null even before
	/// _InitUnlockedOnStart runs.
	/// </summary>
	public List<Lot> unlockedOnStart
	{
		get
		{
			if (_unlockedOnStart == null)
			{
				_unlockedOnStart = new List<Lot>();
			}
			return _unlockedOnStart;
		}
	}

	public List<Lot> GetUnlockedLots()
	{
		return unlockedOnStart;
	}

	/// <summary>
	/// Builds one Seeds lot per fruit, in the same order as the input, with every other field at
	/// its default; an empty list gives an empty result.
	/// </summary>
	private List<Lot> _InitCache(List<FruitTypes> cachingData)
	{
		List<Lot> rndLots = new List<Lot>(cachingData.Count);

		foreach (FruitTypes fruit in cachingData)
		{
			Lot lot = new Lot();
			lot.objectType = ShelfTypes.Seeds;
			lot.fruitType = fruit;
			rndLots.Add(lot);
		}

		return rndLots;
	}

	//======================

	protected virtual void _InitLots()
	{
		_executed = true;
		// The capacities are copied before the coroutine adds any lot.
		PriceManager priceManager = ShopService.instance.shopManager.priceManager;
		priceManager.smallPackCapacity = smallPackCapacity;
		priceManager.largePackCapacity = largePackCapacity;			

		StartCoroutine("InitLotsCoroutine");
	}

	private IEnumerator InitLotsCoroutine()
	{
		// Waits one frame per pass until the saved roof positions are loaded; no lot is added
		// before that.
		while (!GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.loaded)
		{
			yield return 0;
		}

		foreach (LaunchDescriptor descriptor in launchDescriptors)
		{
			ShopService.instance.shopManager.AddLots(descriptor.shelf, descriptor.lots);
		}

		ShopService.instance.shopManager.InitView();
	}

	/// <summary>
	/// Rebuilds the list from the first Stock descriptor only. It keeps lots that are unlocked,
	/// plus locked lots that the mandatory-lots manager marks as mandatory; the break skips any
	/// later Stock descriptor.
	/// </summary>
	private void _InitUnlockedOnStart()
	{
		_unlockedOnStart = new List<Lot>();
		foreach (LaunchDescriptor lotGroup in launchDescriptors)
		{
			if (lotGroup.shelf != ShelfTypes.Stock) continue;

			foreach (Lot lot in lotGroup.lots)
			{
				if (!lot.locked || ShopService.instance.mandatoryLotsManager.IsMandatoryLot(lot))
					_unlockedOnStart.Add(lot);
			}

			break;
		}
	}

	//======================

	protected override void _Awake()
	{
		base._Awake();
		// The launcher registers itself with the shop service here and again in ServiceStageInit,
		// whichever runs first.
		ShopService.instance.shopLauncher = this;
	}

	protected override void _Update()
	{
		base._Update();
		// This runs only on frames before the setup has started, and only when executeOnFirstFrame
		// is set.
		if (executeOnFirstFrame && !_executed)
		{
			_InitLots();
		}
	}

	public void ServiceStageInit()
	{
		ShopService.instance.shopLauncher = this;
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();
		_InitLots();
	}
}

//======================

[System.Serializable]
public class Lot
{
	public ShelfTypes objectType;
	public FruitTypes fruitType = FruitTypes.None;
	public FactoryTypes factoryType;
	public ToolTypes toolType = ToolTypes.None;
	public DecorTypes decorType;
	public int groupCount = 1;
	public UpgradeLevel upgradeLevel;
	public FruitFamilyTypes soilType;
	public bool locked;
	public bool hidden;
	public int count = -1;
	public int forRoof = -1;
	public bool singleUpgrade;
	public bool groupUpgrade;
	public PackTypes packType;

	/// <summary>
	/// Serialized but hidden; the familyType getter refreshes it from the fruit settings.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private FruitFamilyTypes _familyType;
	private FruitFamilyTypes _cachedFruitFamily;
	private FruitTypes _cachedFruit = FruitTypes.None;
	
	//======================
	
	public Lot()
	{

	}
	/// <summary>
	/// Field-by-field copy of the public settings; the family cache starts empty, so the copy looks
	/// up its family on first use.
	/// </summary>
	public Lot(Lot lot)
	{
		this.objectType = lot.objectType;
		this.fruitType = lot.fruitType;
		this.factoryType = lot.factoryType;
		this.toolType = lot.toolType;
		this.decorType = lot.decorType;
		this.locked = lot.locked;
		this.count = lot.count;
		this.forRoof = lot.forRoof;
		this.groupCount = lot.groupCount;
		this.upgradeLevel = lot.upgradeLevel;
		this.soilType = lot.soilType;
		this.singleUpgrade = lot.singleUpgrade;
		this.groupUpgrade = lot.groupUpgrade;
		this.packType = lot.packType;
	}

	public int uid
	{
		get { return GetUid(); }
	}

	/// <summary>
	/// Looks up the family again from the fruit settings at least whenever fruitType differs from
	/// the fruit last looked up.
	/// </summary>
	public FruitFamilyTypes familyType
	{
		get
		{
			if (_cachedFruit != fruitType || _cachedFruitFamily == FruitFamilyTypes.None)
			{
				_cachedFruit = fruitType;
				_familyType = GameService.instance.fruitSettingsManager.GetFamily(fruitType);
			}
			return _familyType;
		}
	}

	//=====

	public int GetUid()
	{
		return GetHashCode();
	}

	public bool GroupCountEquals(Lot lot)
	{
		if (groupCount != lot.groupCount)
		{
			return false;
		}
		return true;
	}

	public bool UpgradeLevelEquals(Lot lot)
	{
		if (upgradeLevel != lot.upgradeLevel)
		{
			return false;
		}
		return true;
	}

	public bool ForRoofEquals(Lot lot)
	{
		if (forRoof != lot.forRoof)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Lots of different objectType never match. Seeds match when pack, fruit and family are each
	/// equal or Any on either side, and ignorePackChecking skips the pack test. Tools need exact
	/// singleUpgrade, groupUpgrade and forRoof, a tool type that is equal or Any, and a matching
	/// soil only when this lot's tool is Soil. Decorations compare decorType with Any. All other
	/// shelf types, Stock included, return false.
	/// </summary>
	public bool LotEquals(Lot lot, bool ignorePackChecking = false)
	{
		if (this.objectType != lot.objectType)
		{
			return false;
		}
		{
			switch (lot.objectType)
			{
			case ShelfTypes.Factories:
				{
					return this.factoryType == lot.factoryType;
				}
			case ShelfTypes.Seeds:
				{
					// Reading familyType on both lots may query the fruit settings for either one.
					bool equal = (ignorePackChecking || packType == lot.packType || packType == PackTypes.Any || lot.packType == PackTypes.Any)
						&& (fruitType == lot.fruitType || fruitType == FruitTypes.Any || lot.fruitType == FruitTypes.Any) 
						&& (familyType == lot.familyType || familyType == FruitFamilyTypes.Any || lot.familyType == FruitFamilyTypes.Any);

					return equal;
				}
			case ShelfTypes.Tools:
				{
					bool equal = this.singleUpgrade == lot.singleUpgrade && this.groupUpgrade == lot.groupUpgrade && this.forRoof == lot.forRoof
						&& (toolType == lot.toolType || toolType == ToolTypes.Any || lot.toolType == ToolTypes.Any)
						&& (this.toolType != ToolTypes.Soil || (soilType == lot.soilType || soilType == FruitFamilyTypes.Any || lot.soilType == FruitFamilyTypes.Any));
						
					return equal;
				}
			case ShelfTypes.Decorations:
				{
					bool equal = this.decorType == lot.decorType || this.decorType == DecorTypes.Any || lot.decorType == DecorTypes.Any;
					return equal;
				}
			default:
				{
					return false;
				}
			}
		}
	}

	/// <summary>
	/// Adds exact groupCount, upgradeLevel and forRoof checks to LotEquals.
	/// </summary>
	public bool SoftEquals(Lot lot)
	{
		return GroupCountEquals(lot) 
			&& UpgradeLevelEquals(lot)
			&& ForRoofEquals(lot)
			&& LotEquals(lot);
	}

	/// <summary>
	/// Needs the exact same runtime type, so a subclass instance never equals a base Lot.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null || !obj.GetType().Equals(this.GetType()))
		{
			return false;
		}

		return SoftEquals(obj as Lot);
	}

	/// <summary>
	/// Weighted sum of enum values and groupCount. For example, objectType 1, fruitType 2 and
	/// groupCount 1 with all else 0 give 1 + 4 + 32 = 37. locked, hidden, count, forRoof and the
	/// upgrade flags take no part.
	/// </summary>
	public override int GetHashCode()
	{
		return (1 * System.Convert.ToInt32(objectType))
			+ (2 * System.Convert.ToInt32(fruitType))
			+ (4 * System.Convert.ToInt32(factoryType))
			+ (8 * System.Convert.ToInt32(toolType))
			+ (16 * System.Convert.ToInt32(decorType))
			+ (32 * groupCount)
			+ (64 * System.Convert.ToInt32(upgradeLevel))
			+ (128 * System.Convert.ToInt32(soilType))
			+ (256 * System.Convert.ToInt32(packType));
	}
}

//======================

[System.Serializable]
public class ShopLot
{
	public ShopItem shopItem;
	public Shelf shelf;

	/// <summary>
	/// Assigned from outside; Shelf uses it as the dictionary key.
	/// </summary>
	private int _uid;
	private ProductBuyDescriptor _productBuyDescriptor;
	private Lot _lot;

	private bool _lockedLot = false;
	private bool _isCountUnlimited = true;
	private int _count = 1;

	//===

	private event BuyHandler _onBuy;
	private event DataUpdateHandler _onDataUpdate;

	//======================

	public BuyHandler onBuy
	{
		get
		{
			return _onBuy;
		}
		set
		{
			_onBuy = value;
		}
	}

	public DataUpdateHandler onDataUpdate
	{
		get
		{
			return _onDataUpdate;
		}
		set
		{
			_onDataUpdate = value;
		}
	}

	public int uid
	{
		get
		{
			return _uid;
		}
		set
		{
			_uid = value;
		}
	}

	public ProductBuyDescriptor productBuyDescriptor
	{
		get
		{
			return _productBuyDescriptor;
		}
		set
		{
			_productBuyDescriptor = value;
		}
	}

	/// <summary>
	/// This and the following price properties read through productBuyDescriptor, so it must be set
	/// first or they throw.
	/// </summary>
	public float orderPrice
	{
		get
		{
			return _productBuyDescriptor.orderPrice;
		}
	}

	public float price
	{
		get
		{
			return _productBuyDescriptor.flexiblePrice;
		}
	}

	public CurrencyTypes currency
	{
		get
		{
			return _productBuyDescriptor.currency;
		}
	}

	public string prefabName
	{
		get
		{
			return _productBuyDescriptor.prefabName;
		}
	}

	public bool isCountUnlimited
	{
		get
		{
			return _isCountUnlimited;
		}
		set
		{
			_isCountUnlimited = value;
		}
	}

	public int count
	{
		get
		{
			return _count;
		}
		set
		{
			_count = value;
		}
	}

	public Lot lot
	{
		get
		{
			return _lot;
		}
		set
		{
			_lot = value;
		}
	}
	
	public bool lockedLot
	{
		get
		{
			return _lockedLot;
		}
		set
		{
			// A change is reported, so the shop item redraws its lock and price.
			if (_lockedLot != value)
			{
				_lockedLot = value;
				_FireDataUpdate();
			}
		}
	}

	//======================

	public bool Buy()
	{
		if (ShopService.instance.shopManager.transaction != null && ShopService.instance.shopManager.transaction.isOpen)
		{
			return false;
		}

		if ((!_lockedLot && shelf.shelfType == ShelfTypes.Stock)
			|| ShopService.instance.shopManager.CheckPrice(productBuyDescriptor, _lockedLot))
		{
			if (!isCountUnlimited && count == 0 && !productBuyDescriptor._isMultiPrice)
			{
				GameService.instance.soundManager.PlayClip(SoundTypes.CantBuy);
				return false;
			}
			GameService.instance.soundManager.PlayClip(SoundTypes.Buying);
			_FireBuy();
			return true;
		}
		GameService.instance.soundManager.PlayClip(SoundTypes.CantBuy);
		return false;
	}

	public bool CheckPrice()
	{
		return ShopService.instance.shopManager.CheckPrice(productBuyDescriptor, _lockedLot);
	}

	private void _FireBuy()
	{
		if (_onBuy != null)
		{
			_onBuy(productBuyDescriptor, this);
		}
	}

	public void _FireDataUpdate()
	{
		if (_onDataUpdate != null)
		{
			_onDataUpdate();
		}
	}

	//======================

	public delegate void BuyHandler(ProductBuyDescriptor descriptor, ShopLot shopLot);
	public delegate void DataUpdateHandler();
}

//======================

[System.Serializable]
public class Shelf
{
	public ShelfTypes shelfType;

	/// <summary>
	/// Keyed by ShopLot.uid.
	/// </summary>
	private Dictionary<int, ShopLot> _lots = new Dictionary<int, ShopLot>();

	//======================

	public Shelf(ShelfTypes type)
	{
		shelfType = type;
	}

	//======================

	public Dictionary<int, ShopLot> lots
	{
		get
		{
			return _lots;
		}
	}

	//======================

	public void AddLot(ShopLot lot)
	{
		if (!_lots.ContainsKey(lot.uid))
		{
			_lots.Add(lot.uid, lot);
		}
	}

	/// <summary>
	/// Removes whatever lot is stored under this uid, even if it is a different instance.
	/// </summary>
	public void RemoveLot(ShopLot lot)
	{
		if (_lots.ContainsKey(lot.uid))
		{
			_lots.Remove(lot.uid);
		}
	}

	/// <summary>
	/// Scans every stored lot and returns the first match in dictionary enumeration order.
	/// Factories compare upgrade level, group count and factory type. Seeds add the fruit and pack
	/// checks. Tools allow Any for tool and soil and compare soil for every tool type. Decorations
	/// ignore upgrade level. Stock also needs SoftEquals. Any other shelf type returns false with
	/// null.
	/// </summary>
	public bool TryToGet(Lot lot, out ShopLot result)
	{
		result = null;
		
		switch (shelfType)
		{
		case ShelfTypes.Factories:
		{
			foreach (ShopLot shopLot in _lots.Values)
			{
				if (shopLot.lot.upgradeLevel == lot.upgradeLevel
					&& shopLot.lot.groupCount == lot.groupCount
					&& shopLot.lot.factoryType == lot.factoryType)
					{
						result = shopLot;
						return true;
					}
			}
			break;
		}
		case ShelfTypes.Seeds:
		{
			foreach (ShopLot shopLot in _lots.Values)
			{
				if (shopLot.lot.upgradeLevel == lot.upgradeLevel
					&& shopLot.lot.groupCount == lot.groupCount
					&& shopLot.lot.fruitType == lot.fruitType
					&& shopLot.lot.packType == lot.packType)
				{
					result = shopLot;
					return true;
				}
			}
			break;
		}
		case ShelfTypes.Tools:
		{
			foreach (ShopLot shopLot in _lots.Values)
			{
				if (shopLot.lot.upgradeLevel == lot.upgradeLevel
					&& shopLot.lot.groupCount == lot.groupCount
					&& (shopLot.lot.toolType == lot.toolType || lot.toolType == ToolTypes.Any || shopLot.lot.toolType == ToolTypes.Any)
					&& (shopLot.lot.soilType == lot.soilType || lot.soilType == FruitFamilyTypes.Any || shopLot.lot.soilType == FruitFamilyTypes.Any))
				{
					result = shopLot;
					return true;
				}
			}
			break;
		}
		case ShelfTypes.Decorations:
		{
			foreach (ShopLot shopLot in _lots.Values)
			{
				if (shopLot.lot.groupCount == lot.groupCount
					&& shopLot.lot.decorType == lot.decorType)
				{
					result = shopLot;
					return true;
				}
			}
			break;
		}
		case ShelfTypes.Stock:
		{
			foreach (ShopLot shopLot in _lots.Values)
			{
				if (shopLot.lot.upgradeLevel == lot.upgradeLevel
					 && shopLot.lot.groupCount == lot.groupCount
					 && shopLot.lot.SoftEquals(lot))
					{
						result = shopLot;
						return true;
					}
			}
			break;
		}
		}

		return false;
	}
}

//======================

[System.Serializable]
public sealed class ShopTransaction
{
	public bool isPack;
	/// <summary>
	/// Used as a Tool's capacity and fill level on each spawned object while isPack is true;
	/// ResetData puts it back to -1.
	/// </summary>
	public int cp = -1;
	public int baseLayer;

	//===

	private bool _isOpen;

	private ProductBuyDescriptor _descriptor;
	private ShelfTypes _shelfType;
	
	/// <summary>
	/// Objects spawned by the current transaction: Rollback destroys them, while Close keeps them
	/// and only empties the list.
	/// </summary>
	private List<GameObject> _goList = new List<GameObject>();

	private GameObject _go;
	private Object _obj;

	private int _groupCount = 1;
	private int _groupCountCounter = 0;

	//===

	private event OpenHandler _onOpen;
	private event RollbackHandler _onRollback;
	private event CloseHandler _onClose;

	//======================

	public OpenHandler onOpen
	{
		get
		{
			return _onOpen;
		}
		set
		{
			_onOpen = value;
		}
	}

	public RollbackHandler onRollback
	{
		get
		{
			return _onRollback;
		}
		set
		{
			_onRollback = value;
		}
	}

	public CloseHandler onClose
	{
		get
		{
			return _onClose;
		}
		set
		{
			_onClose = value;
		}
	}

	/// <summary>
	/// With groupCount 3, NextStep calls one to three spawn an object each and return false, and
	/// the fourth returns true.
	/// </summary>
	public bool isCompleted
	{
		get
		{
			return _groupCountCounter == _groupCount;
		}
	}

	public bool isOpen
	{
		get
		{
			return _isOpen;
		}
	}

	public ProductBuyDescriptor productBuyDescriptor
	{
		get
		{
			return _descriptor;
		}
		set
		{
			_descriptor = value;
		}
	}

	public ShelfTypes shelfType
	{
		get
		{
			return _shelfType;
		}
		set
		{
			_shelfType = value;
		}
	}

	public List<GameObject> goList
	{
		get
		{
			return _goList;
		}
		set
		{
			_goList = value;
		}
	}

	public GameObject go
	{
		get
		{
			return _go;
		}
		set
		{
			_go = value;
		}
	}

	public Object obj
	{
		get
		{
			return _obj;
		}
		set
		{
			_obj = value;
		}
	}

	public int groupCount
	{
		get
		{
			return _groupCount;
		}
		set
		{
			_groupCount = value;
		}
	}

	public int groupCountCounter
	{
		get
		{
			return _groupCountCounter;
		}
	}

	//======================

	public void ResetData()
	{
		isPack = false;
		cp = -1;
	}

	//===

	public bool Open()
	{
		if (_isOpen)
		{
			return false;
		}
		_groupCountCounter = 0;
		_isOpen = true;
		_FireEvent(_onOpen);
		if (_descriptor.lot.toolType == ToolTypes.Pot)
		{
			GameService.instance.statisticManager.ShowPotStandsFreePlaces(true);
		}
		return true;
	}

	public bool NextStep()
	{
		return NextStep(Vector3.zero);
	}

	/// <summary>
	/// Loads a copy of obj, parents it under the GUI roof at the given position on the Flying
	/// layer, and configures it for a pack, auto setup and mouse following. autoSetup requires a
	/// Seed component on the spawned object. The mouse follower keeps a reference back to this
	/// transaction.
	/// </summary>
	public bool NextStep(Vector3 position)
	{
		if (isCompleted)
		{
			return true;
		}

		// Each of the first groupCount steps spawns one object; the step after the last reports
		// completion.
		if (!isCompleted)
		{
			_go = ResourcesService.instance.resourceManager.LoadFromResources(_obj) as GameObject;
			_go.transform.parent = GuiService.instance.guiManager.roof.transform;
			_go.transform.position = position;
			NGUITools.SetLayer(go, LayerMask.NameToLayer("Flying"));

			_goList.Add(_go);
			if (isPack)
			{
				Tool tool = go.GetComponent<Tool>();
				tool.capacity = cp;
				tool.filled = cp;
			}
			if (productBuyDescriptor.autoSetup)
			{
				_go.GetComponent<Seed>().AutoSetup(productBuyDescriptor);
			}
			MouseFollowingController mf = _go.GetComponent<MouseFollowingController>();
			if (mf != null)
			{
				mf.enabled = true;
				mf.turnedOffOnStart = false;
				mf.transaction = this;
			}
			ContextService.instance.InitFlow(go);
			if (_descriptor.lot.toolType == ToolTypes.Pot)
			{
				GameService.instance.statisticManager.ShowPotStandsFreePlaces(true);
			}
			_groupCountCounter++;
		}

		return false;
	}

	/// <summary>
	/// Returns false if not open. Before destroying each spawned object it clears savePosition on
	/// whichever of the four component types it finds; PotStand and RecipeFactory are tried as
	/// alternatives, and Decor and D3Tool are checked separately.
	/// </summary>
	public bool Rollback()
	{
		if (!_isOpen)
		{
			return false;
		}
		PotStand potStand = null;
		RecipeFactory fct = null;
		Decor dcr = null;
		D3Tool t = null;
		foreach (GameObject go in _goList)
		{
			if (Utils.GetValidatedComponent(go, out potStand))
			{
				potStand.savePosition = false;
			}
			else if (Utils.GetValidatedComponent(go, out fct))
			{
				fct.savePosition = false;
			}
			if (Utils.GetValidatedComponent(go, out dcr))
			{
				dcr.savePosition = false;
			}
			if (Utils.GetValidatedComponent(go, out t))
			{
				t.savePosition = false;
			}

			Object.Destroy(go);
		}
		_isOpen = false;
		_FireEvent(_onRollback);
		if (_descriptor.lot.toolType == ToolTypes.Pot)
		{
			GameService.instance.statisticManager.ShowPotStandsFreePlaces(false);
		}

		return true;
	}

	/// <summary>
	/// Keeps the spawned objects. For PotStand purchases it enables pots on the stands that have
	/// withPots, then clears the list, so a later Rollback does not touch these objects.
	/// </summary>
	public bool Close()
	{
		if (!_isOpen)
		{
			return false;
		}
		if (_descriptor.lot.toolType == ToolTypes.PotStand)
		{
			PotStand ps = null;
			foreach (GameObject go in _goList)
			{
				if (Utils.GetValidatedComponent(go, out ps) && ps.withPots)
				{
					ps.EnablePots();
				}
			}
		}
		_goList.Clear();
		_isOpen = false;
		_FireEvent(_onClose);
		if (_descriptor.lot.toolType == ToolTypes.Pot)
		{
			GameService.instance.statisticManager.ShowPotStandsFreePlaces(false);
		}

		return true;
	}

	//======================

	private void _FireEvent(System.Delegate handler)
	{
		if (handler != null)
		{
			handler.DynamicInvoke(this);
		}
	}

	//======================

	public delegate void OpenHandler(ShopTransaction transaction);
	public delegate void RollbackHandler(ShopTransaction transaction);
	public delegate void CloseHandler(ShopTransaction transaction);
}
