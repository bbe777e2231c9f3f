/*
 * Gives plant tips four default corner placements, each pairing a tips offset with an arrow offset
 * and a sector.
 */
using UnityEngine;

public class PlantTipsLayoutController : TipsLayoutController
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
			new TipsPosition(new Vector3(110f, 132f, 0f), new Vector3(-106f, -83f, -7f), TipsSector.TopRight),
			new TipsPosition(new Vector3(110f, -152f, 0f), new Vector3(-106f, 83f, -7f), TipsSector.BottomRight),
			new TipsPosition(new Vector3(-110f, -152f, 0f), new Vector3(106f, 83f, -7f), TipsSector.BottomLeft),
			new TipsPosition(new Vector3(-110f, 132f, 0f), new Vector3(106f, -83f, -7f), TipsSector.TopLeft)
		};
	}
}
