// Stand-in of NGUI (UI plug-in): TweenScale, a tween of the local scale.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	/// <summary>
	/// Whether the parent table (mTable) follows this tween; the game's TweenScaleExt reads it.
	/// </summary>
	public bool updateTable = false;

	protected UITable mTable;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}
