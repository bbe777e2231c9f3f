/*
 * Stretches a tool tip's background by one line height per added line. It also moves the field up
 * by half the growth, unless the field's local y is exactly 0, in which case only the height
 * changes.
 */
using UnityEngine;

internal class AutoScaleToolTip : AutoScaleTip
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
			localScale.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight;
			this.field.transform.localScale = localScale;
			Vector3 localPosition = this.field.transform.localPosition;
			// A field at y 0 stays where it is; for example, growing by 2 lines at height 20 lifts
			// a field at any other y by 20.
			if (localPosition.y != 0f)
			{
				localPosition.y += (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
				this.field.transform.localPosition = localPosition;
			}
			this.lastLineCount = lineCount;
		}
	}
}
