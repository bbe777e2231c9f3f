// Stand-in of NGUI (UI plug-in): UIFont, a bitmap font of a given pixel size.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] int _size;

	/// <summary>
	/// Pixel height of one line; 0 while the font data is not loaded.
	/// </summary>
	public int size
	{
		get { return _size; }
	}
}
