/*
 * Base tip resizer. Each frame, Update calls the overridable Transformate, which counts lines in
 * the label's processed text (newlines plus one). When the text has changed, it stretches the
 * field's height by the line delta times the label's line height. For BottomLeft and BottomRight
 * sectors, the field also moves down by half that amount. labelText and lastLineCount are shared
 * with subclasses and store the text and line count already applied.
 */
using UnityEngine;

internal class AutoScaleTip : MonoBehaviour
{
	private void Update()
	{
		this.Transformate();
	}

	protected virtual void Transformate()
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
			if (this.tips.tipsSector == TipsSector.BottomLeft || this.tips.tipsSector == TipsSector.BottomRight)
			{
				Vector3 localPosition = this.field.transform.localPosition;
				localPosition.y -= (float)(lineCount - this.lastLineCount) * this.label.lineHeight / 2f;
				this.field.transform.localPosition = localPosition;
			}
			this.lastLineCount = lineCount;
		}
	}

	public UILabel label;

	public UISprite field;

	public GOTips tips;

	protected string labelText = string.Empty;

	/// <summary>
	/// Starts at 1, so a first single-line text adds no height.
	/// </summary>
	protected int lastLineCount = 1;
}
