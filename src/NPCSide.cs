/// <summary>
/// Left, Center and Right positions, with None last rather than at zero.
/// </summary>
public enum NPCSide
{
    Left,
    Center,
    Right,
    None
}
