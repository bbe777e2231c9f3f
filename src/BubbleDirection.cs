/// <summary>
/// Eight bubble directions, each naming two sides of a corner, in both orders.
/// </summary>
public enum BubbleDirection
{
    RightBottom,
    LeftBottom,
    RightTop,
    LeftTop,
    BottomRight,
    BottomLeft,
    TopRight,
    TopLeft
}
