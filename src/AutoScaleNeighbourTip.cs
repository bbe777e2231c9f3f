/*
 * Grows a tip's background sprite by one line height per added text line and pushes neighbouring
 * elements out of the way. The direction depends on the tip's sector. For None or TopLeft, the
 * field rises by half the growth and each transform in topElements rises by the full growth. For
 * BottomLeft or BottomRight, the field drops by half and bottomElements drop by the full growth.
 * Other sectors only change the scale. lastLineCount holds the count already applied, so only the
 * difference is added each time.
 */
using System.Collections.Generic;
using UnityEngine;

internal class AutoScaleNeighbourTip : AutoScaleTip
{
	protected override void Transformate()
	{
		if (this.label.processedText != this.labelText)
		{
			int lineCount = 1;
			this.labelText = this.label.processedText;
			for (int i = 0; i < this.label.processedText.Length; i++)
			{
				if (this.label.processedText[i] == '\n')
				{
					lineCount++;
				}
			}
			Vector3 localScale = this.field.transform.localScale;
			// Going from 1 to 3 lines with lineHeight 20 adds 40 to the height. Fewer lines give a
			// negative delta, and the same code reverses the size change and the moves.
			localScale.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight;
			this.field.transform.localScale = localScale;
			if (this.tips.tipsSector == TipsSector.None || this.tips.tipsSector == TipsSector.TopLeft)
			{
				Vector3 localPosition = this.field.transform.localPosition;
				localPosition.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
				this.field.transform.localPosition = localPosition;
				using (List<Transform>.Enumerator enumerator = this.topElements.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Transform element = enumerator.Current;
						Vector3 localPosition2 = element.localPosition;
						localPosition2.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight;
						element.localPosition = localPosition2;
					}
				}
			}
			if (this.tips.tipsSector == TipsSector.BottomLeft || this.tips.tipsSector == TipsSector.BottomRight)
			{
				Vector3 localPosition3 = this.field.transform.localPosition;
				localPosition3.y -= (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
				this.field.transform.localPosition = localPosition3;
				using (List<Transform>.Enumerator enumerator2 = this.bottomElements.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Transform element = enumerator2.Current;
						Vector3 localPosition4 = element.localPosition;
						localPosition4.y -= (float)(lineCount - this.lastLineCount) * this.label.lineHeight;
						element.localPosition = localPosition4;
					}
				}
			}
			this.lastLineCount = lineCount;
		}
	}

	/// <summary>
	/// Transforms moved up by the full growth when the sector is None or TopLeft.
	/// </summary>
	public List<Transform> topElements = new List<Transform>();

	public List<Transform> bottomElements = new List<Transform>();
}
