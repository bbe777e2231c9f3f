/// <summary>
/// Holds a Cell grid mirroring a FieldItems grid, taking its column count from the first row;
/// InitField copies the grid's current item types and clears prev links, so one set of cells serves
/// repeated searches.
/// </summary>
internal class AField
{
	public Cell[][] cells;
	public int _columns;
	public int _rows;

	private FieldItems[][] _field;

	public AField (FieldItems[][] field)
	{
		_columns = field[0].Length;
		_rows = field.Length;
		_field = field;
		CreateField (_columns, _rows);
	}

	private void CreateField (int columns, int rows)
	{
		cells = new Cell[rows][];
		for (int r = 0; r < rows; r++) {
			cells [r] = new Cell[columns];
			for (int c = 0; c < _columns; c++) {
				cells [r] [c] = new Cell (c, r, FieldItems.Empty);
			}
		}
	}

	public void InitField ()
	{
		for (int r = 0; r < _rows; r++) {
			for (int c = 0; c < _columns; c++) {
				cells [r] [c].itemType = _field [r] [c];
				cells [r] [c].prev = null;
			}
		}
	}
}
