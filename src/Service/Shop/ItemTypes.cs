/*
 * Shop item kinds in Service, after None at zero.
 */
namespace Service
{
    public enum ItemTypes
    {
        None,
        Plant,
        Seed,
        Factory,
        Tool,
        WarehouseItem,
        Decor,
    }
}
