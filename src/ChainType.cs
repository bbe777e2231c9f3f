/// <summary>
/// Two chain kinds, Set and Tuple; Set is the zero default.
/// </summary>
public enum ChainType
{
    Set,
    Tuple
}
