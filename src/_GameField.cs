/// <summary>
/// Rectangular grid of field items whose outer ring is Border; CanMove accepts only in-bounds Empty
/// cells, and the path finder is built over the same array.
/// </summary>
public class _GameField
{
	public FieldRect _rect;
	public FieldItems[][] _field;

	public IPathFinder _pathFinder;

	public int _columns;
	public int _rows;

	public _GameField (int columns, int rows)
	{
		InitField (columns, rows);
		_pathFinder = new AAsterixPathFinder (_field);
	}

	public void InitField (int columns, int rows)
	{
		_columns = columns;
		_rows = rows;
		_field = new FieldItems[rows][];

		for (int r = 0; r < rows; r++) {
			_field [r] = new FieldItems[columns];
			for (int c = 0; c < columns; c++) {
				
				_field [r] [c] = FieldItems.Empty;
				// With 4 columns and 3 rows only cells (r 1, c 1) and (r 1, c 2) stay Empty.
				if (r == 0 || r == rows - 1 || c == 0 || c == columns - 1) {
					_field [r] [c] = FieldItems.Border;
				}
			}
		}
	}

	public bool CanMove (FieldPos pos)
	{
		if (pos.c < 0 || pos.c >= _columns || pos.r < 0 || pos.r >= _rows || _field [pos.r] [pos.c] != FieldItems.Empty) {
			return false;
		}
		return true;
	}
}
