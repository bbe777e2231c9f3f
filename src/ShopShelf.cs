/*
 * Shows one shop shelf as a UITable whose children are ShopItems, and carries out purchases of the
 * lots placed on it. Once initialised, it registers with the ShopRenderer, which sets the model
 * and calls AddLot for each lot. AddLot links item, lot and shelf and points the lot's buy
 * callback at _OnBuy. From there a purchase unlocks the lot, pays at once, or runs through the
 * shop manager's shared transaction, and then updates balances, statistics and events. The table
 * and notification manager come either from Awake/Start in a dev context or from the context's
 * link stage, and they must exist before items are added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Service;

public class ShopShelf : MonoBehaviour, IRendererStageInit, ILinkStageInit
{
	/// <summary>
	/// The key under which ShopRenderer registers this shelf; a second shelf with the same type is
	/// refused.
	/// </summary>
	public ShelfTypes shelfType;	

	public GuiManager _guiManager;
	public UIDraggablePanel uiDraggablePanel;
	
	private bool _inited;
	
	private UITable _table;
	
	private Shelf _shelfModel;

	private NotificationManager _notificationManager;

	/// <summary>
	/// Index of the first visible item; Reposition clamps it so that cursor plus windowSize stays
	/// within the item count.
	/// </summary>
	private int _cursor;
	
	private int _windowSize = 7;
	
	///////////////////////////////////////////////////////////
	//  INTERFACE
	///////////////////////////////////////////////////////////
	public GuiManager guiManager
	{
		get
		{	
			if (_guiManager == null)
			{
				_guiManager = Service.GuiService.instance.guiManager;
			}			
			return _guiManager;
		}
		set
		{
			_guiManager = value;
		}
	}
	
	public Shelf model 
	{
		get
		{
			return _shelfModel;
		}
		
		set
		{
			_shelfModel = value;
		}
	}
	
	public int itemsCount
	{
		get
		{						
			// Counts table children, so it includes every placed item but no hidden lots.
			return _table.transform.childCount;
		}
	}
	
	/// <summary>
	/// Gets or sets the cursor.
	/// </summary>
	/// <value>The cursor.</value>
	public int cursor
	{
		get
		{
			return _cursor;
		}
		set
		{
			_cursor = value;
		}
	}
	
	/// <summary>
	/// Gets the size of the window.
	/// </summary>
	/// <value>The size of the window.</value>
	public int windowSize
	{
		get
		{
			return _windowSize;
		}
	}
	
	public NotificationManager notificationManager 
	{
		get
		{
			return _notificationManager;
		}
	}
	
	private void _Init()
	{
		// Start and RendererStageInit can both call this; the flag keeps registration with the
		// renderer to one time.
		if (_inited)
		{
			return;
		}
		_inited = true;
		
		Service.ShopService.instance.shopManager.shopRenderer.AddShelf(this);	
	}
	
	public void Reposition()
	{
		// No lot has reached this shelf yet, so there is nothing to lay out.
		if (model == null)
		{
			return;
		}

		foreach (ShopLot sLot in model.lots.Values)
		{
			if(sLot.shopItem != null
			   && sLot.shopItem.sharedData != null
			   && sLot.shopItem.sharedData.tipsController != null)
			{
				sLot.shopItem.sharedData.tipsController._ReleaseTips();
			}
		}

		TutorialQuestRenderer tutQRenderer = Service.QuestsService.instance.tutorialQuestRenderer;
		TutorialController tutCtrler = null;
		if(tutQRenderer != null && tutQRenderer.isArrowShown)
		{
			tutCtrler = tutQRenderer.cachedTutoriaController;
		}
		
		if(tutCtrler != null)
		{
			// Open tips and the tutorial arrow are cleared before items move; unlike _Reposition,
			// the arrow is not shown again here.
			tutCtrler.VisibleArrow(false, tutQRenderer.arrowSettings.arrowAnimation);
		}
		
		_table.Reposition();
		int childCount = _table.transform.childCount;
		// Example: 10 items, window 7. Cursor 5 becomes 3; with 6 or fewer items the cursor
		// becomes 0.
		if (_windowSize >= childCount)
		{
			_cursor = 0;
		}
		else if (_cursor + _windowSize > childCount)
		{
			_cursor = childCount - _windowSize;
		}
	}
	
	/// <summary>
	/// Puts the item under the table, links item, lot and shelf, and lays the table out again. A
	/// hidden lot comes with a null item and only raises the notification. Either way this shelf
	/// handles the lot's purchase.
	/// </summary>
	public void AddLot(ShopItem shopItem, ShopLot shopLot)
	{
		// Set even for hidden lots, so every purchase of a lot on this shelf runs through _OnBuy.
		shopLot.onBuy = _OnBuy;
		if (shopItem != null)
		{
			// Parenting comes first so that scale and position are reset in the table's space.
			shopItem.transform.parent = _table.transform;
			shopItem.transform.localScale = Vector3.one;
			shopItem.transform.localPosition = Vector3.zero;
			shopItem.shopShelf = this;
			shopItem.model = shopLot;
			shopLot.shopItem = shopItem;
			StartCoroutine(_Reposition());
		}
		if (_notificationManager != null)
		{
			_notificationManager.Notify(NotificationTypes.LotAdded, shopLot);
		}
	}

	/// <summary>
	/// The item leaves the table before it is destroyed, so the layout no longer counts it.
	/// </summary>
	public void RemoveLot(ShopItem shopItem)
	{
		ShopLot shopLot = shopItem.model;
		// Destroy only takes effect at the end of the frame, which is why the parent is cleared at
		// once.
		shopItem.transform.parent = null;
		Destroy(shopItem.gameObject);
		StartCoroutine(_Reposition());
		if (_notificationManager != null)
		{
			_notificationManager.Notify(NotificationTypes.LotRemoved, shopLot);
		}
	}

	public void Activate()
	{
		// Ignored before _Init; ShopManager.InitView reads the active shelf to decide which
		// colliders to enable.
		if (_inited && Service.GuiService.instance.guiManager.guiShopManager != null)
		{			
			Service.GuiService.instance.guiManager.guiShopManager.activeShopShelf = this;
		}
	}

	public void ActivateLotColliders(bool activate)
	{
			if(model == null)
			{
				return;
			}

			foreach (ShopLot shopLot in model.lots.Values)
			{
				if(shopLot.shopItem != null)
				{
					shopLot.shopItem.collider.enabled = activate;
				}
			}
	}

	private IEnumerator _Reposition()
	{
		// Uses model without a null check; the renderer sets it before calling AddLot.
		foreach (ShopLot sLot in model.lots.Values)
		{
			if(sLot.shopItem != null
			   && sLot.shopItem.sharedData != null
			   && sLot.shopItem.sharedData.tipsController != null)
			{
				sLot.shopItem.sharedData.tipsController._ReleaseTips();
			}
		}
		
		TutorialQuestRenderer tutQRenderer = Service.QuestsService.instance.tutorialQuestRenderer;
		TutorialController tutCtrler = null;
		if(tutQRenderer != null && tutQRenderer.isArrowShown)
		{
			tutCtrler = tutQRenderer.cachedTutoriaController;
		}
		
		if(tutCtrler != null)
		{
			tutCtrler.VisibleArrow(false, tutQRenderer.arrowSettings.arrowAnimation);
		}

		_table.Reposition();

		if(tutCtrler != null)
		{
			// The arrow hidden above is shown again once the layout has settled.
			tutCtrler.VisibleArrow(true, tutQRenderer.arrowSettings.arrowAnimation);
		}

		// No yield happens before this, so the whole body runs inside the StartCoroutine call.
		yield break;
	}
	
	///////////////////////////////////////////////////////////
	//  PRIVATE METHODS
	///////////////////////////////////////////////////////////
	
	/// <summary>
	/// ShopLot.Buy has checked the price. A locked lot is unlocked for its unlock price. A hidden
	/// lot, such as a key bought at its lock, has nothing to place and is paid at once. Any other
	/// lot opens the shop's transaction: its items follow the mouse one by one, and the lot is paid
	/// when the last one is put down; a rollback takes nothing.
	/// </summary>
	private void _OnBuy(ProductBuyDescriptor descriptor, ShopLot shopLot)
	{
		if (shopLot.lockedLot)
		{
			_Unlock(descriptor, shopLot);
			return;
		}
		if (shopLot.shopItem == null)
		{
			_Bought(shopLot);
			return;
		}
		ShopTransaction transaction = ShopService.instance.shopManager.GetSingleTransaction(descriptor, shopLot.shelf.shelfType);
		// Clears the previous purchase's data before the pack fields are set.
		transaction.ResetData();
		if (descriptor.lot.packType != PackTypes.None)
		{
			PriceManager priceManager = ShopService.instance.priceManager;
			transaction.isPack = true;
			// Pack capacity comes from the price manager: small packs get the small capacity,
			// every other pack type the large one.
			transaction.cp = descriptor.lot.packType == PackTypes.Small ? priceManager.smallPackCapacity : priceManager.largePackCapacity;
		}
		transaction.obj = Resources.Load(descriptor.prefabName.Trim());
		// The callbacks capture this lot and descriptor, so closing pays for exactly this lot.
		transaction.onClose = delegate { _Bought(shopLot); };
		transaction.onRollback = delegate { ShopService.instance.FireCancelBuy(descriptor.lot); };
		transaction.Open();
		ShopService.instance.FireStartBuy(descriptor.lot);
		// Ordering: open, announce the start, then move to the first placement step.
		transaction.NextStep();
	}
	
	/// <summary>
	/// Stock lots are the player's own and cost nothing. A limited lot has one less left.
	/// </summary>
	private void _Bought(ShopLot shopLot)
	{
		if (shopLot.shelf.shelfType != ShelfTypes.Stock)
		{
			_SubtractPrice(shopLot.productBuyDescriptor);
		}
		// The statistic grows by the lot's groupCount on each purchase.
		ShopService.instance.shopManager.UpdateStatistic(shopLot.lot, shopLot.lot.groupCount);
		// The count drops only when the mandatory lots manager accepts the purchase.
		if (ShopService.instance.mandatoryLotsManager.AddBoughtLot(shopLot))
		{
			shopLot.count--;
		}
		// Fired on every purchase so listeners refresh.
		shopLot._FireDataUpdate();
		ShopService.instance.FireFinishBuy(shopLot.lot);
	}
	
	private void _Unlock(ProductBuyDescriptor descriptor, ShopLot shopLot)
	{
		GameProgress_ gameProgress = Service.GameService.instance.gameProgress;
		// No balance check here; the earlier price check decides whether this runs.
		switch (descriptor.unlockCurrency)
		{
		case CurrencyTypes.Money:
			gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money -= descriptor.unlockPrice;
			break;
			
		case CurrencyTypes.Crystals:
			gameProgress.profile.profileProgress.progressData.crystals -= descriptor.unlockPrice;
			break;
		}
		shopLot.lockedLot = false;
		ShopService.instance.FireUnlockLot(shopLot);
	}
	
	private bool _SubtractPrice(ProductBuyDescriptor descriptor)
	{
		GameProgress_ gameProgress = Service.GameService.instance.gameProgress;
		LevelProgress levelProgress = gameProgress.profile.profileProgress.roofProgress.levelProgress;
		
		float money = descriptor.flexiblePrice;
		switch(descriptor.currency)
		{
		case CurrencyTypes.Money:
			// A short balance returns false and nothing is paid.
			if (levelProgress.progressData.money < money)
			{
				return false;
			}
			levelProgress.progressData.money -= money;
			break;
			
		case CurrencyTypes.Crystals:
			if (gameProgress.profile.profileProgress.progressData.crystals < money)
			{
				return false;
			}
			gameProgress.profile.profileProgress.progressData.crystals -= money;
			break;
		}
		
		if (descriptor._isMultiPrice)
		{
			// After payment, multi-price descriptors advance to their next price.
			descriptor.multipriceIndex++;
		}

		// Reports one bought unit whose single component is the lot's fruit type.
		GameEvent evt = new GameEvent(GameEventTypes.Buy, GameEventCategories.Buy);
		
		evt.lot				= descriptor.lot;
		evt.components		= new ProductComponent[1];
		evt.count			= 1;
		evt.components[0]	= new ProductComponent();
		
		evt.components[0].componentType	= descriptor.lot.fruitType;
		evt.components[0].count			= 1;
		
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(evt);

		return true;
	}
	
	///////////////////////////////////////////////////////////
	//  EVENTS
	///////////////////////////////////////////////////////////
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Outside a dev context, LinkStageInit does the same lookups.
		if (!Service.ContextService.dev)
		{
			return;
		}
		_table = GetComponent<UITable>();
		_notificationManager = GetComponent<NotificationManager>();
	}
	
	private void Start()
	{
		if (!Service.ContextService.dev)
		{
			return;
		}
		_Init();
	}

	public void InitContext()
	{
		_InitContext();
	}

	protected void _InitContext()
	{
		// Registers for both stages so the table lookup and the renderer registration happen
		// through the context.
		ContextService.instance.AddStage((IRendererStageInit)this);
		ContextService.instance.AddStage((ILinkStageInit)this);
	}
	
	public void RendererStageInit()
	{
		_Init();	
	}

	public void LinkStageInit()
	{
		_table = GetComponent<UITable>();
		_notificationManager = GetComponent<NotificationManager>();
	}
}
