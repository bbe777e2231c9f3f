using UnityEngine;

public class scrollBarClickNotifier : MonoBehaviour
{
	public UIScrollBar scrollBar;
	public ExtendedUITextList textList;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnClick ()
	{
		// This is the inverse of the list's Update mapping, rounded to a whole line so the rows
		// stay aligned.
		textList.extendedMScroll = Mathf.Round(scrollBar.scrollValue * (textList.extendedMTotalLines - 5));
	}
	
	void OnDrag (Vector2 delta)
	{
		textList.extendedMScroll = Mathf.Round(scrollBar.scrollValue * (textList.extendedMTotalLines - 5));
	}
}
