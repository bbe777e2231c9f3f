/// <summary>
/// Help tips naming what the player needs next, after None.
/// </summary>
public enum PlayerHelpTipsTypes
{
    None,
    NeedSeed,
    NeedCan,
    NeedCanFilling,
    NeedBasket,
    NeedHoe,
    NeedWaiting,
    NeedProduct,
    NeedGather,
    NeedSoil
}
