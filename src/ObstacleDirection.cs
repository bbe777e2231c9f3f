/// <summary>
/// Bit flags: each direction has its own bit, so Up | Left is 5.
/// </summary>
public enum ObstacleDirection
{
    None = 0,
    Up = 1,
    Down = 1 << 1,
    Left = 1 << 2,
    Right = 1 << 3
}
