/*
 * Holds gathered products for a tool that counts units against a capacity. AddProduct merges a
 * product into a matching entry or stores a new one, and returns what did not fit. RemoveProduct
 * takes units away and returns the shortfall. Every change to filled or capacity goes through the
 * properties, whose setters refresh the slider data. On the position-saver event, the basket
 * writes its capacity, repeat and level to the profile's basket upgrade descriptor along with its
 * field item's position, or restores them from there.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

/// <summary>
/// Корзина для продуктов. Положить в корзину - вызов AddProduct
/// </summary>
public class Basket : D3Tool
{
    /// <summary>
    /// Number of units held. AddProduct, RemoveProduct and RemoveAll keep it equal to the sum of
    /// the entry counts. Change it through filled so the slider is updated.
    /// </summary>
    private int _filled = 0;
    public int basketCapacity = 3;
	private List<BaseProduct> _gatheredProducts = new List<BaseProduct>();


	public override int toolCapacity
	{
		get { return basketCapacity; }
	}
	public override int filled
	{
        get { return _filled; }
        set { _filled = value; _FireUpdateSliderData(); }
	}
	public override int capacity
	{
        get { return basketCapacity; }
        set { basketCapacity = value; _FireUpdateSliderData(); }
	}
	public override UpgradeDescriptor_ upgradeDescriptor
	{
		get { return GameService.instance.gameProgress.profile.profileProgress.progressData.basketUpgradeDescriptor; }
	}
	public List<BaseProduct> gatheredProducts { get { return _gatheredProducts; } set { _gatheredProducts = value; } }

	/// <summary>
	/// Returns true for an empty basket. Otherwise every entry must be a SimpleFruit whose first
	/// component has the given fruit type, so a single mismatch blocks the fruit.
	/// </summary>
	public bool IsAllowedFruit(FruitTypes fruit)
	{
		for (int i = 0; i != gatheredProducts.Count; ++i)
		{
			if (gatheredProducts[i].productType != ProductTypes.SimpleFruit || gatheredProducts[i].fruitComponents[0].componentType != fruit)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Same rule, checked by product type only: true when the basket is empty, false as soon as any
	/// entry has another type.
	/// </summary>
	public bool IsAllowedProduct(ProductTypes product)
	{
		for (int i = 0; i != gatheredProducts.Count; ++i)
		{
			if (gatheredProducts[i].productType != product)
			{
				return false;
			}
		}
		return true; 
	}
	public int AddProduct(FruitTypes type, int count)
	{
		// A full basket takes nothing, so the whole count comes back as the rest.
		if (filled == capacity)
		{
			return count;
		}

		BaseProduct product = new BaseProduct();
		ProductComponent productComponent = new ProductComponent();
		product.productType = ProductTypes.SimpleFruit;
		product.fruitComponents.Add(productComponent);
		// One fruit a unit, count units.
		product.count = count;
		productComponent.componentType = type;
		productComponent.count = 1;

		// The description is taken from the fruit settings only when the manager, the settings
		// entry and a non-empty text all exist; otherwise the product keeps its default.
		FruitSettingsManager settings = GameService.instance.fruitSettingsManager;
		FruitSettings fruitSettings = null;
		if (settings != null) fruitSettings = settings.GetSettings(type);
		if (fruitSettings != null && !string.IsNullOrEmpty(fruitSettings.rndQuestTipsDescription)) product.description = fruitSettings.rndQuestTipsDescription;

		return AddProduct(product);
	}
	/// <summary>
	/// Добавить продукты. Вернет те продукты, которые не влезли. 
	/// </summary>
	/// <returns>Вернет те продукты, которые не влезли. </returns>
	public int AddProduct(BaseProduct product)
	{
		if(filled == capacity)
		{
			return product.count;
		}
		// Example: capacity 3, filled 1, count 5 gives neededCount 2 and restAmount 3. With count
		// 1, restAmount is -1, which means everything fits, and it is reported as 0.
		int restAmount = 0;
		int neededCount = capacity - filled;
		restAmount = product.count - neededCount;

		// The first entry that SoftEquals the product absorbs the units, so matching items pile
		// into one entry instead of adding new ones.
		foreach (BaseProduct existedProduct in _gatheredProducts)
		{
			if (existedProduct.SoftEquals(product))
			{
				//тест на переполнение
				if (restAmount > 0)
				{ //просто меняем количество	
					// Overflow case: only neededCount units are added, and the basket becomes
					// exactly full.
					filled = capacity;
					existedProduct.count += neededCount;
				}
				else
				{
					filled += product.count;
					existedProduct.count += product.count;
					restAmount = 0;
				}
				return restAmount;
			}
		}

		// A new BaseProduct built from the argument is stored, not the argument itself. Its count
		// is then cut to neededCount on overflow.
		product = new BaseProduct(product);
		_gatheredProducts.Add(product);

		if (restAmount > 0)
		{
			filled = capacity;
			product.count = neededCount;
		}
		else
		{
			filled += product.count;
			restAmount = 0;
		}
		return restAmount;
	}
	/// <summary>
	/// Builds a SimpleFruit probe whose single component carries the requested count, and removes
	/// whatever entry SoftEquals it.
	/// </summary>
	public int RemoveProduct(FruitTypes type, int count)
	{
		if (_filled == 0)
		{
			return count;
		}

		BaseProduct product = new BaseProduct();
		ProductComponent productComponent = new ProductComponent();
		product.productType = ProductTypes.SimpleFruit;
		product.fruitComponents.Add(productComponent);
		productComponent.componentType = type;
		productComponent.count = count;
		return RemoveProduct(product);
	}
	/// <summary>
	/// Убрать продукт. Вернет то количество (если убрал то нулевое), которое не удалось убрать (если корзина не может убрать полностью)
	/// </summary>
	/// <returns>Вернет то количество (если убрал то нулевое), которое не удалось убрать (если корзина не может убрать полностью)</returns>
	public int RemoveProduct(BaseProduct product)
	{
		if (_filled == 0)
		{
			return product.count;
		}
		int result = 0;
		// Only the first matching entry is changed.
		for (int i = 0; i != _gatheredProducts.Count; ++i)
		{
			if (_gatheredProducts[i].SoftEquals(product))
			{
				// result is the shortfall and is never negative. Example: an entry holding 2 and a
				// request of 5 give result 3; the entry drops to -3 and is removed, filled falls
				// by 2, and 3 is returned.
				result = product.count - _gatheredProducts[i].count;
				if (result < 0)
				{
					result = 0;
				}
				_gatheredProducts[i].count -= product.count;
				if (_gatheredProducts[i].count <= 0)
				{
					_gatheredProducts.RemoveAt(i);
				}
				
				// filled falls only by the units actually taken, which is the request minus the
				// shortfall.
				filled -= (product.count - result);
				break;
			}
		}
		return result;
		
	}
	/// <summary>
	/// Очистить корзину
	/// </summary>
	public void RemoveAll()
	{

		// Clears the entries and resets filled through the property, so the slider shows zero.
		_gatheredProducts.Clear();
		filled = 0;
	}
	/// <summary>
	/// Можно ли сейчас сдать корзину - корзина не должна быть пустой
	/// </summary>
	public bool CanSell()
	{
		return filled != 0;
	}
	public bool IsFull()
	{
		return filled == capacity;
	}

    public override bool IsFree()
    {
		return filled == 0;
    }

	/// <summary>
	/// Unlike D3Tool, the basket shows its 3D view in the box as well. The base call makes the 2D
	/// view visible, then these two lines reverse it.
	/// </summary>
	override protected void InboxStateActivateHandler(AbstractState state)
	{
		base.InboxStateActivateHandler(state);
        Activate(_2d, Vector3.zero);
        Activate(_3d, Vector3.one);    

	}
	override protected void InhandsStateActivateHandler(AbstractState state)
	{
		base.InhandsStateActivateHandler(state);
        Activate(_3d, Vector3.one);
        Activate(_2d, Vector3.zero);    
	}
    override protected void _LoadPosition()
    {
        if (!loadPosition) return;
        // Without a saved entry, both upgrade and position stay as they are. Otherwise the upgrade
        // is applied before the object is moved.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.Basket, DecorTypes.None, 0);
        if (ilsd == null) return;
		Upgrade((int)upgradeDescriptor.upgradeLevel, upgradeDescriptor.capacity, upgradeDescriptor.repeat);
        cachedTransform.position = ilsd.position;
    }

    override protected void _SavePosition()
    {
        if (!savePosition) return;
		// Capacity, repeat and level are written into the shared descriptor before the position is
		// recorded. The recorded position comes from the tool area's field item, not from this
		// transform.
		upgradeDescriptor.capacity = capacity;
		upgradeDescriptor.repeat = repeat;
		upgradeDescriptor.upgradeLevel = (UpgradeLevel)level;
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(toolArea.gFieldItem.cachedTransform.position, PositionSaverTypes.Basket, false, "Basket Prefab");
    }
}
