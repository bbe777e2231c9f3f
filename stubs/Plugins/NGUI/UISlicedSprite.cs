// Stand-in of NGUI (UI plug-in): UISlicedSprite, a sprite stretched by its borders.
using UnityEngine;

public class UISlicedSprite : UISprite
{
	/// <summary>
	/// A sliced sprite keeps its scale; only its position is put on whole pixels.
	/// </summary>
	public override void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		mChanged = true;
	}
}
