/*
 * Gives neighbour tips four default corner placements, each pairing a tips offset with an arrow
 * offset and a sector.
 */
using UnityEngine;

public class NeighborTipsLayoutController : TipsLayoutController
{
	private void Awake()
	{
		// A non-empty array from the inspector takes precedence and is kept as it is.
		if (this.baseTipsPositions.Length != 0)
		{
			return;
		}
		this.baseTipsPositions = new TipsPosition[]
		{
			new TipsPosition(new Vector3(80f, 85f, 0f), new Vector3(-68f, -61f, -7f), TipsSector.TopRight),
			new TipsPosition(new Vector3(-80f, 85f, 0f), new Vector3(68f, -61f, -7f), TipsSector.TopLeft),
			new TipsPosition(new Vector3(80f, -128f, 0f), new Vector3(-68f, 69f, -7f), TipsSector.BottomRight),
			new TipsPosition(new Vector3(-80f, -128f, 0f), new Vector3(68f, 69f, -7f), TipsSector.BottomLeft)
		};
	}
}
