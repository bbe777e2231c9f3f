/// <summary>
/// Three cursor kinds, Default, Rotate and Drag, with Default at zero.
/// </summary>
public enum CursorTypes
{
    Default,
    Rotate,
    Drag
}
