/*
 * Places recipe-factory tips using one of two sets of four placement candidates, chosen by whether
 * the linked factory is working. Awake fills either set with defaults only when the inspector left
 * it empty. CalculatePosition copies the chosen set into the base class's _tipsPositions and then
 * hands the placement itself to the base implementation.
 */
using UnityEngine;

public class FactoryTipsLayoutController : TipsLayoutController
{
	public TipsPosition[] workingTipsPositions;

	public RecipeFactory factory;

	private void Awake()
	{
		if (this.baseTipsPositions.Length == 0)
		{
			this.baseTipsPositions = new TipsPosition[]
			{
				new TipsPosition(new Vector3(125f, 55f, 0f), new Vector3(-110f, -3f, -7f), TipsSector.TopRight),
				new TipsPosition(new Vector3(125f, -292f, 0f), new Vector3(-110f, 215f, -7f), TipsSector.BottomRight),
				new TipsPosition(new Vector3(-125f, 55f, 0f), new Vector3(110f, -3f, -7f), TipsSector.TopLeft),
				new TipsPosition(new Vector3(-125f, -292f, 0f), new Vector3(110f, 215f, -7f), TipsSector.BottomLeft)
			};
		}
		// The working set uses side sectors with a small vertical offset in place of the corner
		// sectors of the base set.
		if (this.workingTipsPositions.Length == 0)
		{
			this.workingTipsPositions = new TipsPosition[]
			{
				new TipsPosition(new Vector3(158f, -6f, 0f), new Vector3(-120f, 0f, -7f), TipsSector.RightTop),
				new TipsPosition(new Vector3(158f, 6f, 0f), new Vector3(-120f, 0f, -7f), TipsSector.RightBottom),
				new TipsPosition(new Vector3(-158f, -6f, 0f), new Vector3(110f, 0f, -7f), TipsSector.LeftTop),
				new TipsPosition(new Vector3(-158f, 6f, 0f), new Vector3(110f, 0f, -7f), TipsSector.LeftBottom)
			};
		}
	}

	public override TipsPosition CalculatePosition(GOTips tips)
	{
		// A null factory counts as not working, so the base set is used.
		if (this.factory != null && this.factory.isWorking)
		{
			this._tipsPositions = this.workingTipsPositions;
		}
		else
		{
			this._tipsPositions = this.baseTipsPositions;
		}
		return base.CalculatePosition(tips);
	}
}
