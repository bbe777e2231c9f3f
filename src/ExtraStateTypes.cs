/// <summary>
/// Extra state kinds between a None default and a trailing Invalid.
/// </summary>
public enum ExtraStateTypes
{
    None,
    RipeFruitReadyState,
    Invalid
}
