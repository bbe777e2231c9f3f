namespace Service.Shop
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
