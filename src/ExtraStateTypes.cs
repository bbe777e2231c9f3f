public enum ExtraStateTypes
{
    None,
    RipeFruitReadyState
}
