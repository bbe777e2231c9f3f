// Stand-in of NGUI (UI plug-in): UITextList, a scrollable list of text lines shown in a label.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	protected class Paragraph
	{
		public string text;
		public string[] lines;
	}

	public UILabel textLabel;

	/// <summary>
	/// Height of the visible window in pixels; 0 shows every line.
	/// </summary>
	public float maxHeight = 0f;
	public int maxEntries = 50;

	protected List<Paragraph> mParagraphs = new List<Paragraph>();
	protected float mScroll = 0f;
	protected int mTotalLines = 0;

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	public void Add(string text)
	{
		Paragraph ce = null;
		if (mParagraphs.Count < maxEntries)
		{
			ce = new Paragraph();
		}
		else
		{
			ce = mParagraphs[0];
			mParagraphs.RemoveAt(0);
		}
		ce.text = text;
		ce.lines = text.Replace("\\n", "\n").Split('\n');
		mParagraphs.Add(ce);
		UpdateVisibleText();
	}

	/// <summary>
	/// Counts the lines and shows those of the visible window, starting at the scroll line.
	/// </summary>
	protected void UpdateVisibleText()
	{
		mTotalLines = 0;
		for (int i = 0; i < mParagraphs.Count; i++)
		{
			mTotalLines += mParagraphs[i].lines.Length;
		}

		int maxLines = mTotalLines;
		if (maxHeight > 0f && textLabel != null && textLabel.lineHeight > 0f)
		{
			maxLines = Mathf.FloorToInt(maxHeight / textLabel.lineHeight);
		}
		int offset = Mathf.Max(0, Mathf.Min((int)mScroll, mTotalLines - maxLines));

		if (textLabel == null)
		{
			return;
		}
		StringBuilder final = new StringBuilder();
		int line = 0;
		int shown = 0;
		for (int i = 0; i < mParagraphs.Count && shown < maxLines; i++)
		{
			string[] lines = mParagraphs[i].lines;
			for (int j = 0; j < lines.Length && shown < maxLines; j++, line++)
			{
				if (line < offset)
				{
					continue;
				}
				if (shown > 0)
				{
					final.Append('\n');
				}
				final.Append(lines[j]);
				shown++;
			}
		}
		textLabel.text = final.ToString();
	}
}
