/// <summary>
/// Indices into a pot's state flow: the free state comes first, then the used state that a pot
/// holding a plant starts in.
/// </summary>
public enum PotState
{
	EMPTY,
	NOT_EMPTY
}
