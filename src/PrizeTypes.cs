/// <summary>
/// Prize kinds: currency, achievements, products, shop lot changes and DnD.
/// </summary>
public enum PrizeTypes
{
    Currency,
    Achievement,
    Product,
    AddShopLots,
    RemoveShopLots,
    LockShopLots,
    UnlockShopLots,
    DnD
}
