/// <summary>
/// Material kinds; Glowing is the only one, so it is also the default.
/// </summary>
public enum MaterialTypes
{
    Glowing
}
