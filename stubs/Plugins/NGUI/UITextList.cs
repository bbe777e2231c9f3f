// Stand-in of NGUI (UI plug-in): UITextList, a scrollable list of text lines.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	protected class Paragraph
	{
		public string text;
		public string[] lines;
	}

	public int maxEntries = 50;

	protected List<Paragraph> mParagraphs = new List<Paragraph>();
	protected float mScroll = 0f;
	protected int mTotalLines = 0;

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	/// <summary>
	/// Appends a paragraph (escaped "\n" sequences break its lines); past maxEntries the oldest one goes.
	/// </summary>
	public void Add(string text)
	{
		if (mParagraphs.Count >= maxEntries)
		{
			mParagraphs.RemoveAt(0);
		}
		mParagraphs.Add(new Paragraph { text = text, lines = text.Replace("\\n", "\n").Split('\n') });
		UpdateVisibleText();
	}

	/// <summary>
	/// Counts the lines of all the paragraphs.
	/// </summary>
	protected void UpdateVisibleText()
	{
		mTotalLines = 0;
		for (int i = 0; i < mParagraphs.Count; i++)
		{
			mTotalLines += mParagraphs[i].lines.Length;
		}
	}
}
