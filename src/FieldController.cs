/*
 * Converts between screen coordinates and row/column cells of a grid whose rectangle Awake sets to
 * 800 by 600, with its bottom-left corner at the origin.
 */
using UnityEngine;

public struct FieldRect
{
	public Vector3 top_right;
	public Vector3 bottom_left;
	public float width;
	public float height;

	public FieldRect(Vector3 tr, Vector3 bl)
	{
		top_right = tr;
		bottom_left = bl;
		width = Mathf.Abs(top_right.x - bottom_left.x);
		height = Mathf.Abs(top_right.y - bottom_left.y);
	}
}

public class FieldController : MonoBehaviour
{
	public _GameField _field = new _GameField(100, 100);
	
	private void Awake()
	{
		_field._rect = new FieldRect(new Vector3(800, 600, 0), new Vector3(0, 0, 0));
	}
	private void Start()
	{
	}
	
	private void Update()
	{
	}
	
	public FieldPos ScreenToField(Vector3 pos) {
		FieldPos fpos = new FieldPos(0, 0);
		Vector3 l = pos - _field._rect.bottom_left;

		// The int cast truncates toward zero. With 100 columns each cell is 8 units wide, so x=20
		// gives c=2, and a point less than one cell left of the rectangle also gives 0, not -1.
		fpos.c = (int)(l.x / (_field._rect.width / _field._columns));
		fpos.r = (int)(l.y / (_field._rect.height / _field._rows));
		
		return fpos;
	}
	
	public Vector3 FieldToScreen(FieldPos pos) {
		Vector3 coord = new Vector3(0.0f, 0.0f, 0.0f);
		// Returns the cell's bottom-left corner, not its centre: c=2 with 8-unit cells gives x=16.
		coord.x = (float)(pos.c) * (_field._rect.width / _field._columns) + _field._rect.bottom_left.x;
		coord.y = (float)(pos.r) * (_field._rect.height / _field._rows) + _field._rect.bottom_left.y;
		
		return coord;
	}
	
}
