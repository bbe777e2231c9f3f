/// <summary>
/// Grid coordinate by column and row; copies are independent values.
/// </summary>
public struct FieldPos
{
	public int c;
	public int r;

	public FieldPos (int c, int r)
	{
		this.c = c;
		this.r = r;
	}

	public override string ToString ()
	{
		return string.Format ("[FieldPos C={0}, R={1}]", c, r);
	}
}
