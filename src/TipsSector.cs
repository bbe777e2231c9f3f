/// <summary>
/// Eight placement sectors, each naming two sides, with None last.
/// </summary>
public enum TipsSector
{
    TopRight,
    BottomRight,
    BottomLeft,
    TopLeft,
    RightTop,
    RightBottom,
    LeftBottom,
    LeftTop,
    None,
}
