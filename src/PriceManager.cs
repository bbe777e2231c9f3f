/*
 * Looks up buy and sell price descriptors, and turns successful sell actions into a money effect
 * and an onSellProduct notification. Init subscribes OnActionSuccessfulGameEvent to the
 * game-progress Action event category once, and _OnDestroy removes it. For each successful Sell
 * event the handler picks a price and count, plays a rounded money-change effect at the target,
 * then dispatches both values to onSellProduct subscribers. Price queries search the descriptor
 * arrays linearly and return the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using Service;

public class PriceManager : EventDispatcher
{
    public int smallPackCapacity
    {
        get
        {
            return _smallSeedPackCapacity;
        }
        set
        {
            _smallSeedPackCapacity = value;
        }
    }

    public int largePackCapacity
    {
        get
        {
            return _largeSeedPackCapacity;
        }
        set
        {
            _largeSeedPackCapacity = value;
        }
    }

    [HideInInspector]
    public ProductSellDescriptor[] productsToSell;

    [HideInInspector]
    public ProductBuyDescriptor[] productsToBuy;

    public delegate void SellProductHandler(float price, int count);
    private event SellProductHandler _onSellProduct;
    /// <summary>
    /// The setter stores whatever delegate it is given, so onSellProduct += h adds a handler while
    /// onSellProduct = h discards all others.
    /// </summary>
    public SellProductHandler onSellProduct
    {
        get
        {
            return _onSellProduct;
        }
        set
        {
            _onSellProduct = value;
        }
    }

    private bool _inited;

    [HideInInspector, SerializeField]
    private int _smallSeedPackCapacity = 3;
    [HideInInspector, SerializeField]
    private int _largeSeedPackCapacity = 6;

    /// <summary>
    /// The _inited flag makes repeated calls subscribe only once; GameService.instance must exist
    /// at this point.
    /// </summary>
    public void Init()
    {
        if (_inited)
        {
            return;
        }
        _inited = true;

        GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] += OnActionSuccessfulGameEvent;
    }

    /// <summary>
    /// Returns the first productsToBuy entry whose lot SoftEquals the given lot, with its array
    /// position, or null and -1. As a side effect it fills an empty prefabName on the match. For
    /// Seeds, every "Seed" is removed from the name before " Seed Prefab" is appended, so
    /// "TomatoSeed" gets "Tomato Seed Prefab"; other types get the name plus " Prefab".
    /// </summary>
    public ProductBuyDescriptor FindBuyDescriptor(Lot lot, out int index)
    {
        for (int i = 0; i < productsToBuy.Length; i++)
        {
            var descriptor = productsToBuy[i];

            if (!descriptor.lot.SoftEquals(lot))
            {
                continue;
            }
            if (descriptor.prefabName == null || descriptor.prefabName.Length == 0)
            {
                if (descriptor.lot.objectType == ShelfTypes.Seeds)
                {
                    descriptor.prefabName = descriptor.name.Replace("Seed", string.Empty) + " Seed Prefab";
                }
                else
                {
                    descriptor.prefabName = descriptor.name + " Prefab";
                }
            }
            index = i;
            return descriptor;
        }
        index = -1;
        return null;
    }

    public ProductBuyDescriptor FindBuyDescriptor(Lot lot)
    {
        int index = -1;
        return FindBuyDescriptor(lot, out index);
    }

    protected void FireSellProduct(float price, int count)
    {
        // Arguments are boxed in the handler's parameter order, price then count.
        _DispatchEvent(_onSellProduct, new object[] { price, count }, "PriceManager.OnSellProduct");
    }

    /// <summary>
    /// Only an Action-category event thrown as ApplyActionSuccessful for a Sell action goes on.
    /// </summary>
    private void OnActionSuccessfulGameEvent(GameEvent gameEvent)
    {
        if (gameEvent.gameEventCategory != GameEventCategories.Action)
        {
            return;
        }

        if (gameEvent.gameEventThrow != GameEventThrow.ApplyActionSuccessful)
        {
            return;
        }

        if (gameEvent.action.actionType != ActionTypes.Sell)
        {
            return;
        }

        // Defaults for tool types that set nothing: FactoryProduct, Any and other tools still fire
        // with price 0 and count 1.
        var count = 1;
        var price = 0f;

        switch (gameEvent.action.toolType)
        {
            case ToolTypes.Basket:
                if (gameEvent.productType == ProductTypes.SimpleFruit)
                {
                    var fruitType = gameEvent.components[0].componentType;
                    // Fruit count is the per-item component count times the event count, so 3
                    // fruits per item sold 2 times gives 6. The price comes from the Basket
                    // descriptor for the first component's fruit; a missing descriptor keeps price
                    // 0.
                    count = gameEvent.components[0].count * gameEvent.count;

                    var toolProduct = FindSellDescriptor(ToolTypes.Basket, fruitType);
                    if (toolProduct != null)
                    {
                        price = toolProduct.price;
                    }
                }
                else
                {
                    price = gameEvent.price;
                    count = gameEvent.count;
                }

                break;
            case ToolTypes.FactoryProduct:
                break;
            case ToolTypes.Any:
                break;
            default:
                break;
        }

        if (gameEvent.targetActionController != null)
        {
            var targetModel = gameEvent.targetActionController.sharedData;
            UnityEngine.Transform effectAnchor = null;
            if (targetModel != null && targetModel.effectParent != null)
            {
                effectAnchor = targetModel.effectParent;
            }
            else
            {
                effectAnchor = gameEvent.targetActionController.cachedTransform;
            }

            // The effect shows Math.Round(price * count), which rounds halves to even: 1.5 * 3 =
            // 4.5 shows 4, while 2.5 * 3 = 7.5 shows 8.
            GameService.instance.effectManager.PlayMovableChangeEffect(System.Convert.ToInt32(System.Math.Round(price * count)), CurrencyTypes.Money, false, null,
                                                                         effectAnchor, true);
        }

        FireSellProduct(price, count);
    }

    /// <summary>
    /// Matches single-fruit products only. The tool type must match, the product must have no
    /// components, and its fruitType must equal fruit and not be None, so asking for None never
    /// matches.
    /// </summary>
    public ProductSellDescriptor FindSellDescriptor(ToolTypes toolType, FruitTypes fruit)
    {
        foreach (var product in productsToSell)
        {
            if (product.toolType != toolType)
            {
                continue;
            }
            if (product.hasComponents)
            {
                continue;
            }
            if (product.fruitType != FruitTypes.None && product.fruitType == fruit)
            {
                return product;
            }
        }

        return null;
    }

    public ProductSellDescriptor FindSellDescriptor(ToolTypes toolType, List<FruitTypes> fruitComponents)
    {
        foreach (var product in productsToSell)
        {
            if (product.toolType != toolType)
            {
                continue;
            }
            if (!product.hasComponents)
            {
                continue;
            }
            // Each candidate starts from a fresh copy, so removals for one product don't affect
            // the next.
            var fruitCompoentsCopy = new List<FruitTypes>(fruitComponents); // copy array
            // Every occurrence of a matched type is removed, so quantities are ignored. The loop
            // stops at the first component no longer in the copy, and the product matches if the
            // copy is then empty: input [A, A, B] against components [A, B] matches. An empty
            // input matches the first component product for the tool.
            foreach (var fruitComponent in product.components)
            {
                if (!fruitCompoentsCopy.Contains(fruitComponent))
                {
                    break;
                }
                var fruit = fruitComponent;
                fruitCompoentsCopy.RemoveAll((FruitTypes fruitType) =>
                {
                    return fruit == fruitType;
                });
            }
            if (fruitCompoentsCopy.Count == 0)
            {
                return product;
            }
        }
        return null;
    }

    public float GetProductSinglePrice(FruitTypes fruitType)
    {
        var product = FindSellDescriptor(ToolTypes.Basket, fruitType);
        if (product == null)
        {
            return 0f;
        }
        return product.price;
    }

    /// <summary>
    /// Sums each component's Basket price times its count, with unknown fruits adding 0: 2 at 1.5
    /// plus 1 at 4 gives 7.
    /// </summary>
    public float GetProductSinglePrice(BaseProduct product)
    {
        var price = 0f;
        foreach (var component in product.fruitComponents)
        {
            price += GetProductSinglePrice(component.componentType) * component.count;
        }
        return price;
    }

    /// <summary>
    /// Unsubscribes before base cleanup so the dispatcher stops calling into this manager.
    /// </summary>
    protected override void _OnDestroy ()
    {
        GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] -= OnActionSuccessfulGameEvent;
        base._OnDestroy();
    }
}
