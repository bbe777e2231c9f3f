/*
 * Resizes a recipe tip's background to its line count like the base tip, and also positions an
 * arrow for bottom sectors. When the processed text changes, the field grows by the line delta,
 * and both the field and topElements shift up by half the delta for None, TopLeft, BottomLeft and
 * BottomRight. In bottom sectors the arrow also moves up by the full delta. arrowY remembers where
 * this code last left the arrow, so if something else moves it while the text is unchanged, the
 * second branch reapplies the offset for the current line count.
 */
using System.Collections.Generic;
using UnityEngine;

internal class AutoScaleRecipeTip : AutoScaleTip
{
	protected override void Transformate()
	{
		if (this.label.processedText != this.labelText)
		{
			this.tipsSector = this.tips.tipsSector;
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
						localPosition2.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
						element.localPosition = localPosition2;
					}
				}
				// Records the arrow position so later frames can tell whether another component
				// moved it.
				this.arrowY = this.arrow.localPosition.y;
			}
			if (this.tips.tipsSector == TipsSector.BottomLeft || this.tips.tipsSector == TipsSector.BottomRight)
			{
				Vector3 localPosition3 = this.field.transform.localPosition;
				localPosition3.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
				this.field.transform.localPosition = localPosition3;
				using (List<Transform>.Enumerator enumerator2 = this.topElements.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Transform element = enumerator2.Current;
						Vector3 localPosition4 = element.localPosition;
						localPosition4.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
						element.localPosition = localPosition4;
					}
				}
				localPosition3 = this.arrow.localPosition;
				localPosition3.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight;
				this.arrow.localPosition = localPosition3;
				this.arrowY = localPosition3.y;
			}
			this.lastLineCount = lineCount;
		}
		else if (this.arrowY != this.arrow.localPosition.y)
		{
			// Reached when the text is unchanged but the arrow's y no longer matches arrowY. The
			// offset is computed from scratch as (lineCount - 1) lines: for example, 3 lines at
			// lineHeight 20 lift the arrow 40 above where it was placed.
			this.labelText = this.label.processedText;
			int lineCount = 1;
			for (int j = 0; j < this.label.processedText.Length; j++)
			{
				if (this.label.processedText[j] == '\n')
				{
					lineCount++;
				}
			}
			if (this.tips.tipsSector == TipsSector.BottomLeft || this.tips.tipsSector == TipsSector.BottomRight)
			{
				Vector3 localPosition5 = this.arrow.localPosition;
				localPosition5.y += (float)(lineCount - 1) * this.label.lineHeight;
				this.arrow.localPosition = localPosition5;
				this.arrowY = localPosition5.y;
				this.tipsSector = this.tips.tipsSector;
			}
		}
	}

	public Transform arrow;

	private TipsSector tipsSector;

	private float arrowY;

	public List<Transform> topElements = new List<Transform>();

	public List<Transform> bottomElements = new List<Transform>();
}
