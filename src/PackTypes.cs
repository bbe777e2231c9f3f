/// <summary>
/// Pack sizes, Small and Large, between None and Any.
/// </summary>
public enum PackTypes
{
    None,
    Small,
    Large,
    Any
}
