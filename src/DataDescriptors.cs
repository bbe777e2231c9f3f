/*
 * Serializable shop data records: what a product sells for, a price with its currency and icons,
 * and what a buyable product costs. Each class has a copy constructor that fills a new instance
 * from an existing one. ProductBuyDescriptor works out its shown price on demand. flexiblePrice
 * scales the base price by pack capacity for non-fruit packs, or picks a multi-price entry.
 * orderPrice builds on flexiblePrice, and both cache their result with -1 meaning not yet
 * computed. The static Compare orders ShopItems by these prices or by fruit type for table
 * sorting.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ProductSellDescriptor
{
    public 	string 					name 			= null;
    public 	Service.ToolTypes 		toolType 		= Service.ToolTypes.None;
    public 	Service.FruitTypes 		fruitType 		= Service.FruitTypes.None;
    public 	bool 					hasComponents 	= false;
    public 	Service.FruitTypes[] 	components 		= null;
    public 	float 					price 			= 0.0f;
    public 	float 					prizeTimeLimitedScale = 1.0f;
    public 	float 					prizeScale 		= 1.0f;

    public ProductSellDescriptor()
    {
    }

    // NOTE_DEBUG copy constructor
    public ProductSellDescriptor(ProductSellDescriptor descriptor)
    {
        name = descriptor.name;
        toolType = descriptor.toolType;
        fruitType = descriptor.fruitType;

        hasComponents = descriptor.hasComponents;
        // The components array is duplicated so the copy can be changed independently; a null
        // source array stays null.
        components = descriptor.components != null ? new List<Service.FruitTypes>(descriptor.components).ToArray() : null;

        price = descriptor.price;

        prizeTimeLimitedScale = descriptor.prizeTimeLimitedScale;
        prizeScale = descriptor.prizeScale;
    }
}

[System.Serializable]
public class PriceDescriptor
{
    public  Service.CurrencyTypes   currency                = Service.CurrencyTypes.None;
    public  float                   price                   = 0.0f;
    public  UIAtlas                 iconTipsAtlas           = null;
    public  UIAtlas                 iconShopItemAtlas       = null;
    public  string                  iconTipsName            = string.Empty;
    public  string                  iconShopItemName        = string.Empty;

    public PriceDescriptor()
    {
    }

    public PriceDescriptor(PriceDescriptor descriptor)
    {
        currency = descriptor.currency;
        price = descriptor.price;
        // Atlas fields are references, so the copy points at the same UIAtlas objects as the
        // source.
        iconTipsAtlas = descriptor.iconTipsAtlas;
        iconTipsName = descriptor.iconTipsName;
        iconShopItemAtlas = descriptor.iconShopItemAtlas;
        iconShopItemName = descriptor.iconShopItemName;
    }
}

[System.Serializable]
public class ProductBuyDescriptor
{
    public bool autoSetup = false;
    public int capacity = 0;
    
    public string name;
    public string title;
    public Service.CurrencyTypes currency;
    public float price;
    public bool _isMultiPrice;
    public List<float> _multiprices;
    public int multipriceIndex;
    public string plantPrefabName = string.Empty;
    public int repeatAnimation = 1;
    public ResourceTypes resourceType = ResourceTypes.None;
    public string prefabName = string.Empty;
    public UIAtlas iconAtlas;
    public string iconName = string.Empty;
    public UIAtlas iconShopItemAtlas;
    public string iconShopItemName = string.Empty;

    public int level = -1;
    public int maxLevel = -1;
    public string description = string.Empty;
    public Lot lot;
    public float unlockPrice = -1;
    public Service.CurrencyTypes unlockCurrency = Service.CurrencyTypes.Crystals;
    /// <summary>
    /// -1 marks a price that has not been computed yet; flexiblePrice and orderPrice fill these on
    /// first read.
    /// </summary>
    private float _cachedFlexiblePrice = -1.0f;
    private float _cachedOrderPrice = -1.0f;
    public delegate void LevelChangedHandler(ProductBuyDescriptor pbd, int oldLevel, int newLevel);
    private event LevelChangedHandler _onLevelChanged;
    public List<float> multiprices
    {
        get
        {
            // The list is created on first read, so callers of the getter never get null.
            if (_multiprices == null)
            {
                _multiprices = new List<float>();
            }
            return _multiprices;
        }
        set
        {
            if (value != null)
            {
                // A non-null list also sets lot.count to its length, so lot must be assigned
                // before this setter runs.
                lot.count = value.Count;
            }
            _multiprices = value;
        }
    }
    /// <summary>
    /// The event is exposed as a settable delegate, so assigning it replaces every existing
    /// subscriber rather than adding one.
    /// </summary>
    public LevelChangedHandler onLevelChanged
    {
        get
        {
            return _onLevelChanged;
        }
        set
        {
            _onLevelChanged = value;
        }
    }
    public float flexiblePrice
    {
        get
        {
            if(_isMultiPrice)
            {
                // Multi-price descriptors drop the cache on every read, so a changed
                // multipriceIndex is picked up.
                _cachedFlexiblePrice = -1;
            }
            if(_cachedFlexiblePrice == -1)
            {
                if(lot.packType != PackTypes.None)
                {
                    FruitSettingsManager fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;
                    // Pack scaling applies only when fruit settings exist and the lot's fruit is
                    // outside the Fruit family. Fruit-family packs fall through to the plain or
                    // multi price.
                    if(fruitSettingsManager != null && fruitSettingsManager.GetFamily(lot.fruitType) != Service.FruitFamilyTypes.Fruit)
                    {
                        switch(lot.packType)
                        {
                            case PackTypes.Small:
                                // Example: price 2.5 with smallPackCapacity 3 gives Ceil(7.5) = 8.
                                _cachedFlexiblePrice = Mathf.Ceil(price * Service.ShopService.instance.priceManager.smallPackCapacity);
                                break;
                            case PackTypes.Large:
                                _cachedFlexiblePrice = Mathf.Ceil(price * Service.ShopService.instance.priceManager.largePackCapacity);
                                break;
                        }
                    }
                }
                if(_cachedFlexiblePrice == -1)
                {
                    if(_isMultiPrice)
                    {
                        // An index past the end is clamped to the last entry and stored back; for
                        // example, index 5 with 3 prices becomes 2.
                        if(multipriceIndex >= multiprices.Count)
                        {
                            multipriceIndex = multiprices.Count - 1;
                        }
                        _cachedFlexiblePrice = multiprices[multipriceIndex];
                    }
                    else
                    {
                        _cachedFlexiblePrice = price;
                    }
                }
            }
            // Except for multi-price descriptors, once a value is cached, later changes to price
            // or lot no longer affect what this returns.
            return _cachedFlexiblePrice;
        }
    }
    public float orderPrice
    {
        get
        {
            if(_isMultiPrice)
            {
                // As in flexiblePrice, multi-price descriptors recompute on every read.
                _cachedOrderPrice = -1;
            }
            if(_cachedOrderPrice == -1)
            {
                if(lot.packType != PackTypes.None)
                {
                    FruitSettingsManager fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;
                    if(fruitSettingsManager != null && fruitSettingsManager.GetFamily(lot.fruitType) != Service.FruitFamilyTypes.Fruit)
                    {
                        switch(lot.packType)
                        {
                            case PackTypes.Small:
                                // A small pack is ordered by its own scaled price.
                                _cachedOrderPrice = flexiblePrice;
                                break;
                            case PackTypes.Large:
                                // A large pack is ordered by the small pack of the same lot: a
                                // copy of the lot marked Small is looked up in the price manager.
                                // If that lookup finds nothing, the large pack's own flexible
                                // price is used.
                                Lot smallPackLot = new Lot(lot);
                                smallPackLot.packType = PackTypes.Small;
                                ProductBuyDescriptor smallPackBuyDescriptor = Service.ShopService.instance.priceManager.FindBuyDescriptor(smallPackLot);

                                if(smallPackBuyDescriptor != null)
                                {
                                    _cachedOrderPrice = smallPackBuyDescriptor.flexiblePrice;
                                }
                                else
                                {
                                    _cachedOrderPrice = flexiblePrice;
                                }
                                break;
                        }
                    }
                }
                if(_cachedOrderPrice == -1)
                {
                    // Outside the pack cases this is the base price, not a multi-price entry, even
                    // for multi-price descriptors.
                    _cachedOrderPrice = price;
                }
            }
            return _cachedOrderPrice;
        }
    }

    public ProductBuyDescriptor()
    {
    }

    public ProductBuyDescriptor(ProductBuyDescriptor descriptor)
    {
        autoSetup = descriptor.autoSetup;

        plantPrefabName = descriptor.plantPrefabName;

        name = descriptor.name;

        currency = descriptor.currency;
        price = descriptor.price;

        prefabName = descriptor.prefabName;

        iconAtlas = descriptor.iconAtlas;
        iconName = descriptor.iconName;
        
        iconShopItemAtlas = descriptor.iconShopItemAtlas;
        iconShopItemName = descriptor.iconShopItemName;

        level = descriptor.level;
        maxLevel = descriptor.maxLevel;

        description = descriptor.description;

        // lot is copied into a new Lot, while _multiprices is assigned the same list reference, so
        // both descriptors share that list. The cached prices are not copied and start at -1 in
        // the new instance.
        lot = new Lot(descriptor.lot);

        unlockPrice = descriptor.unlockPrice;

        capacity = descriptor.capacity;
        repeatAnimation = descriptor.repeatAnimation;

        _isMultiPrice = descriptor._isMultiPrice; _multiprices = descriptor._multiprices;
    }

    // StaticMembers ----
    public static int Compare(ShopItem a, ShopItem b, UITableExt.SortTypes sortType)
    {
        // Every sort type is ascending. SortByFruit and SortByOrderPrice break ties by
        // flexiblePrice, and any other sort type reports the two items as equal.
        switch(sortType)
        {
            case UITableExt.SortTypes.SortByPrice:
                return __SortByPrice(a.model.productBuyDescriptor.flexiblePrice, b.model.productBuyDescriptor.flexiblePrice);
            case UITableExt.SortTypes.SortByFruit:
                int lotCompare = __SortByFruit(a.model.productBuyDescriptor.lot, b.model.productBuyDescriptor.lot);
                if(lotCompare == 0)
                {
                    return __SortByPrice(a.model.productBuyDescriptor.flexiblePrice, b.model.productBuyDescriptor.flexiblePrice);
                }
                return lotCompare;
            case UITableExt.SortTypes.SortByOrderPrice:
                int priceCompare = __SortByOrderPrice(a.model.productBuyDescriptor.orderPrice, b.model.productBuyDescriptor.orderPrice);
                if(priceCompare == 0)
                {
                    return __SortByPrice(a.model.productBuyDescriptor.flexiblePrice, b.model.productBuyDescriptor.flexiblePrice);
                }
                return priceCompare;
        }

        return 0;
    }

    private static int __SortByPrice(float a, float b)
    {
        if(a < b)
        {
            return -1;
        }
        else if(a > b)
        {
            return  1;
        }
        return 0;
    }

    private static int __SortByFruit(Lot a, Lot b)
    {
        // Items are ordered by the numeric value of the fruit type enum.
        if(a.fruitType > b.fruitType)
        {
            return 1;
        }
        else if(a.fruitType < b.fruitType)
        {
            return -1;
        }
        return 0;
    }

    private static int __SortByOrderPrice(float a, float b)
    {
        // Gives the same ascending result as __SortByPrice.
        if (a > b)
        {
            return 1;
        }
        else if (a < b)
        {
            return -1;
        }
        return 0;
    }
}
