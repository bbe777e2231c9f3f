/*
 * Gives seed tips two default placements, right and left of the anchor, used only when the
 * inspector left the array empty.
 */
using UnityEngine;

public class SeedTipsLayoutController : TipsLayoutController
{
	private void Awake()
	{
		if (this.baseTipsPositions.Length != 0)
		{
			return;
		}
		this.baseTipsPositions = new TipsPosition[]
		{
			new TipsPosition(new Vector3(152f, -14f, 0f), new Vector3(-110f, 3f, -7f), TipsSector.RightBottom),
			new TipsPosition(new Vector3(-152f, -14f, 0f), new Vector3(110f, 3f, -7f), TipsSector.LeftBottom)
		};
	}
}
