/// <summary>
/// Two directions, Right and Left; Right is the zero default.
/// </summary>
public enum R2RDirectionTypes
{
    Right,
    Left
}
