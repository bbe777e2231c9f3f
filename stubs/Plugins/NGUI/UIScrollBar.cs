// Stand-in of NGUI (UI plug-in): UIScrollBar, a 0..1 scroll position with a bar size.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float _scroll = 0f;
	[SerializeField] float _size = 1f;

	public float scrollValue
	{
		get { return _scroll; }
		set { _scroll = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return _size; }
		set { _size = Mathf.Clamp01(value); }
	}
}
