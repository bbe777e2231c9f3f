/// <summary>
/// Grid node holding its position, current item type and predecessor link.
/// </summary>
internal class Cell {
	public FieldPos pos;
	public FieldItems itemType;
	public Cell prev;

	public Cell (int c, int r, FieldItems type)
	{
		pos.c = c;
		pos.r = r;
		itemType = type;
	}
}
