/// <summary>
/// Four sides in the order up, down, left, right, starting at zero.
/// </summary>
public enum Sides
{
	UP,
	DOWN,
	LEFT,
	RIGHT
}
