using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shops renderer.
/// </summary>
public class ShopRenderer : BaseBehaviour, IServiceStageInit
{
	private bool _inited = false;
	
	private Dictionary<ShelfTypes, ShopShelf> _shelfs;
	
	private string SHOP_ITEM_PREFAB = "shop.item.prefab";
	
	/// <summary>
	/// The on add shelf handler.
	/// </summary>
	private event AddShelfHandler _onAddShelf;
	
	/// <summary>
	/// Gets or sets the on add shelf.
	/// </summary>
	/// <value>The on add shelf.</value>
	public AddShelfHandler onAddShelf
	{
		get
		{
			return _onAddShelf;
		}
		set
		{
			_onAddShelf = value;
		}
	}
	
	/// <summary>
	/// Add shelf handler.
	/// </summary>
	/// <param name="shopShelf">Shop shelf.</param>
	public delegate void AddShelfHandler(ShopShelf shopShelf);
	
	///////////////////////////////////////////////////////////
	//  INTERFACE
	///////////////////////////////////////////////////////////
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// AddShelf and AddLot call this themselves, so the shelf map exists whichever of them is
		// reached first.
		if (_inited)
		{
			return;
		}
		_shelfs = new Dictionary<ShelfTypes, ShopShelf>();
		_inited = true;	
	}
	
	/// <summary>
	/// Adds the shelf.
	/// </summary>
	/// <param name="shelf">Shelf.</param>
	public bool AddShelf(ShopShelf shelf)
	{
		Init();
		// A second shelf of the same type is ignored and no add-shelf event fires for it.
		if (_shelfs.ContainsKey(shelf.shelfType))
		{
			return false;
		}
	
		_shelfs.Add(shelf.shelfType, shelf);
		_FireAddShelfEvent(shelf);
		return true;
	}
	
	/// <summary>
	/// Adds the lot.
	/// </summary>
	/// <param name="shopLot">Shop lot.</param>
	public bool AddLot(ShopLot shopLot)
	{
		Init();
		
		// Lots whose UI shelf has not registered yet are not drawn, and the call returns false.
		if (!_shelfs.ContainsKey(shopLot.shelf.shelfType))
		{
			return false;
		}
		
		ShopShelf shelfUI = _shelfs[shopLot.shelf.shelfType];
		
		ShopItem shopItem = null;
		// Hidden lots get no prefab; the UI shelf still receives the lot with a null item.
		if(!shopLot.lot.hidden)
		{
			GameObject prefab = Service.ResourcesService.instance.resourceManager.LoadFromResources(SHOP_ITEM_PREFAB) as GameObject;
			shopItem = prefab.GetComponent<ShopItem>();
		}
		// The UI shelf takes its model from the first lot added to it.
		shelfUI.model = shopLot.shelf;		
		shelfUI.AddLot(shopItem, shopLot);
		return true;
	}
	
	/// <summary>
	/// Removes the lot.
	/// </summary>
	/// <returns>The lot.</returns>
	/// <param name="shopItem">Shop item.</param>
	public bool RemoveLot(ShopItem shopItem)
	{
		if(shopItem != null) 
		{
			shopItem.shopShelf.RemoveLot(shopItem);
		}
		return true;
	}
	
	/// <summary>
	/// Gets the shelf.
	/// </summary>
	/// <returns>The shelf.</returns>
	/// <param name="shelfType">Shelf type.</param>
	public ShopShelf GetShelf(ShelfTypes shelfType)
	{
		ShopShelf tmpShelf = null;
		_shelfs.TryGetValue(shelfType, out tmpShelf);
		return tmpShelf;
	}
	
	/// <summary>
	/// Finds active shop shelf.
	/// </summary>
	/// <returns>The active shop shelf.</returns>
	public ShopShelf FindActiveShopShelf()
	{
		// The first active shelf wins, with Tools as the fallback, which may itself be null.
		foreach (ShopShelf currentShelf in _shelfs.Values)
		{
			if (currentShelf.gameObject.active)
			{
				return currentShelf;
			}
		}
		
		ShopShelf tools = null;
		_shelfs.TryGetValue(ShelfTypes.Tools, out tools);
		return tools;		
	}
	
	///////////////////////////////////////////////////////////
	//  PRIVATE METHODS
	///////////////////////////////////////////////////////////
	
	/// <summary>
	/// Fires the add shelf event.
	/// </summary>
	/// <param name="shelf">Shelf.</param>
	private void _FireAddShelfEvent(ShopShelf shelf)
	{
		if (_onAddShelf != null)
		{
			_onAddShelf(shelf);
		}
	}
	
	///////////////////////////////////////////////////////////
	//  UNITY METHODS
	///////////////////////////////////////////////////////////
	
	/// <summary>
	/// Screen init stage.
	/// </summary>
	protected override void _Awake()
	{
		base._Awake();
		
		// Outside dev context the renderer only registers through ServiceStageInit.
		if (!Service.ContextService.dev)
		{
			return;
		}

		Service.ShopService.instance.shopRenderer = this;
	}
	
	///////////////////////////////////////////////////////////
	//  INTERFACE
	///////////////////////////////////////////////////////////

	public void ServiceStageInit()
	{
		Service.ShopService.instance.shopRenderer = this;	
	}
}
