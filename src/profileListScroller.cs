using UnityEngine;

public class profileListScroller : MonoBehaviour
{
	public ExtendedUITextList textList;
	public int delta;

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
		// The setter redraws first; only the top end is clamped, and a negative scroll is reset to
		// 0.
		if ((textList.extendedMScroll += delta) < 0)
		{
			textList.extendedMScroll = 0f;
		}
	}
}
