/// <summary>
/// Eight sides clockwise from TopLeft, plus Any as the last value.
/// </summary>
public enum AttackingSideTypes
{
    TopLeft,
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left,
    Any
}
