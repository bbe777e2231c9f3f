/// <summary>
/// Lists eleven controller kinds, with None as the zero default value.
/// </summary>
public enum ActionControllerTypes
{
    None,
    Base,
    Pot,
    Plant,
    Tool,
    Box,
    Background,
    NeighborBox,
    PotStand,
    Proxy,
    Sell
}
