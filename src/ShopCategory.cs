/// <summary>
/// Six shop categories; Seeds comes first and is the default.
/// </summary>
public enum ShopCategory
{
    Seeds,
    Factories,
    Items,
    Warehouse,
    Tools,
    Decor
}
