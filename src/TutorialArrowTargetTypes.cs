/// <summary>
/// What a tutorial arrow can point at, after a None default.
/// </summary>
public enum TutorialArrowTargetTypes
{
    None,
    UI,
    Lot,
    ShopItem,
    Box,
    ID
}
