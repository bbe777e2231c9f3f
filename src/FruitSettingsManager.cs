/*
 * Inspector data for fruit and product visuals, plus a manager that turns the settings lists into
 * per-type lookup tables. In Awake the manager registers itself with GameService and rebuilds both
 * tables from the lists. After that, GetSettings answers by type from the tables, and GetFamily
 * searches the family lists in order.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;

[Serializable]
public class PackSettings
{
	public string atlasSpriteNameTips;
	public UIAtlas atlasTips;
	public string spriteName;
	public tk2dSpriteCollection spriteCollection;
	public ShopSettings shopSettings;
}

[Serializable]
public class ShopSettings
{
	public UIAtlas atlasShopItemIcon;
	public string spriteNameShopItemIcon = string.Empty;
}

[Serializable]
public class FruitSeedSettings
{
	public PackSettings small;
}

[Serializable]
public class FruitBoxSettings
{
	public string atlasSpriteName;
	public UIAtlas atlas;
	public string spriteName;
	public tk2dSpriteCollection spriteCollection;
}

[Serializable]
public class FruitPotSettings
{
	public string spriteName;
	public tk2dSpriteCollection spriteCollection;
}

[Serializable]
public class FruitBasketSettings
{
	public string spriteName;
	public tk2dSpriteCollection spriteCollection;
}

[Serializable]
public class FruitFactorySettings
{
	public string spriteName;
	public UIAtlas atlas;
	public Color sliderColor = Color.red;
}

[Serializable]
public class FruitRecipeSettings
{
	public string spriteName;
	public UIAtlas atlas;
}

[Serializable]
public class FruitSettings
{
	public string name;
	public FruitTypes fruitType;

	public string rndQuestTipsDescription;

	public FruitFactorySettings factorySettings;
	public FruitBasketSettings basketSettings;
	public FruitBoxSettings boxSettings;
	public FruitRecipeSettings recipeSettings;
	public FruitPotSettings fruitPotSettings;
	public FruitSeedSettings fruitSeedSettings;
}

[Serializable]
public class ProductBoxSettings
{
	public String atlasSpriteName;
	public UIAtlas atlas;
	public String spriteName;
	public tk2dSpriteCollection spriteCollection;
}

[Serializable]
public class ProductFactorySettings
{
	public String spriteName;
	public UIAtlas atlas;
}

[Serializable]
public class ProductRecipeSettings
{
	public String spriteName;
	public UIAtlas atlas;
}

[Serializable]
public class ProductBasketSettings
{
	public String spriteName;
	public tk2dSpriteCollection spriteCollection;
}

[Serializable]
public class ProductFamilySettings
{
	public Service.ProductFamilyTypes family;
	public List<Service.ProductTypes> products = new List<Service.ProductTypes>();
}

[Serializable]
public class ProductSettings
{
	public String name;

	public string prefabName;
	public ProductTypes productType;

	public ProductFactorySettings factorySettings;
	public ProductRecipeSettings recipeSettings;
	public ProductBasketSettings basketSettings;
	public ProductBoxSettings boxSettings;
}



[Serializable]
public class FruitFamilySettings
{
    public Service.FruitFamilyTypes family;
    public List<Service.FruitTypes> fruits = new List<Service.FruitTypes>();
}

public class FruitSettingsManager : MonoBehaviour
{
	public List<FruitFamilySettings> fruitFamilySettings = new List<FruitFamilySettings>();
    public List<ProductFamilySettings> productFamilySettings = new List<ProductFamilySettings>();
	/// <summary>
	/// Lookups go through the tables built in Awake. A list assigned later isn't seen by
	/// GetSettings until its entries are passed to AddSettings.
	/// </summary>
	public List<FruitSettings> fruitSettings
	{
		get
		{
			return _fruitSettings;
		}
		set
		{
			_fruitSettings = value;
		}
	}

	public List<ProductSettings> productSettings
	{
		get
		{
			return _productSettings;
		}
		set
		{
			_productSettings = value;
		}
	}

	public List<FruitSettings> _fruitSettings = new List<FruitSettings>();
	public List<ProductSettings> _productSettings = new List<ProductSettings>();

	/// <summary>
	/// Keyed by fruitType and productType. A type listed twice keeps its first entry, because
	/// AddSettings refuses keys already present.
	/// </summary>
	private Dictionary<FruitTypes, FruitSettings> _repoFruitSettings = new Dictionary<FruitTypes, FruitSettings>();
	private Dictionary<ProductTypes, ProductSettings> _repoProductSettings = new Dictionary<ProductTypes, ProductSettings>();

	public FruitFamilyTypes GetFamily(FruitTypes type)
	{
		// Any and None map straight to the matching family without searching.
		if (type == FruitTypes.Any)
		{
			return FruitFamilyTypes.Any;
		}

        if (type == FruitTypes.None)
        {
            return FruitFamilyTypes.None;
        }

        // Linear search in list order, and the first family containing the fruit wins. With
        // families X {A, B} and Y {B}, GetFamily(B) gives X. A fruit in no list gives None.
        foreach (FruitFamilySettings settings in fruitFamilySettings)
        {
            if (settings.fruits.Contains(type))
            {
                return settings.family;
            }
        }

        return FruitFamilyTypes.None;
	}

    public ProductFamilyTypes GetFamily(ProductTypes type)
    {
        // Same first-match search as the fruit overload, but with no Any or None shortcut.
        // Unlisted products give None.
        foreach (ProductFamilySettings settings in productFamilySettings)
        {
            if (settings.products.Contains(type))
            {
                return settings.family;
            }
        }

        return ProductFamilyTypes.None;
    }

	public FruitSettings GetSettings(FruitTypes type)
	{
		FruitSettings settings = null;

		// Any has no entry of its own and uses the General settings.
		if (type == FruitTypes.Any)
		{
			type = FruitTypes.General;
		}

		// A missing type leaves settings null, so callers get null rather than an exception.
		_repoFruitSettings.TryGetValue(type, out settings);

		return settings;
	}

	public ProductSettings GetSettings(ProductTypes type)
	{
		ProductSettings settings = null;
		_repoProductSettings.TryGetValue(type, out settings);
		return settings;
	}

	/// <summary>
	/// Returns false and leaves the table unchanged for null settings or a fruitType already
	/// present.
	/// </summary>
	public bool AddSettings(FruitSettings settings)
	{
		if (settings == null) { return false; }
		if (_repoFruitSettings.ContainsKey(settings.fruitType)) { return false; }

		_repoFruitSettings.Add(settings.fruitType, settings);
		return true;
	}

	public bool AddSettings(ProductSettings settings)
	{
		if (settings == null) { return false; }
		if (_repoProductSettings.ContainsKey(settings.productType)) { return false; }

		_repoProductSettings.Add(settings.productType, settings);
		return true;
	}

	private void _UpdateRepo()
	{
		_UpdateFruitRepo();
		_UpdateProductRepo();
	}

	private void _UpdateFruitRepo()
	{
		// Clearing first makes the table hold only what the current list provides.
		_repoFruitSettings.Clear();
		foreach (FruitSettings settings in fruitSettings)
		{
			AddSettings(settings);
		}
	}

	private void _UpdateProductRepo()
	{
		_repoProductSettings.Clear();
		foreach (ProductSettings settings in productSettings)
		{
			AddSettings(settings);
		}
	}

	/// <summary>
	/// The tables are filled here, so GetSettings returns null for every type before this runs.
	/// </summary>
	private void Awake()
	{
		GameService.instance.fruitSettingsManager = this;
		_UpdateRepo();
	}
}
