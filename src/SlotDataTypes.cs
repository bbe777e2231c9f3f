/// <summary>
/// Kinds of data a slot holds: capacity, count, fruit and product.
/// </summary>
public enum SlotDataTypes
{
    Capacity,
    Count,
    Fruit,
    Product
}
