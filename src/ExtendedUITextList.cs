/*
 * Extends the UI text list with a five-row window, a highlighted selection and a linked scroll
 * bar. selectedIndex is an absolute paragraph index, with -1 meaning nothing is selected, while
 * callers pass row numbers inside the visible window. Setting extendedMScroll redraws the text and
 * moves the highlight, and Update keeps the scroll bar at scroll/(totalLines-5): 15 lines at
 * scroll 5 give 0.5.
 */
using UnityEngine;

public class ExtendedUITextList : UITextList
{
	public UIScrollBar scrollBar;
	public UISprite selection;
	
	private float selectionBaseY;
	private float selectionBaseHeight;
	/// <summary>
	/// An absolute paragraph index, or -1 for no selection.
	/// </summary>
	private int selectedIndex = -1;
	
	public float extendedMScroll
	{
		get
		{
			return mScroll;
		}
		set
		{
			mScroll = value;
			UpdateVisibleText();
			updateSelectionPosition();
		}
	}
	
	public int extendedMTotalLines
	{
		get
		{
			return mTotalLines;
		}
		set
		{
			mTotalLines = value;
		}
	}
	
	private void Start()
	{
		selectionBaseY = selection.transform.localPosition.y;
		selectionBaseHeight = selection.transform.localScale.y;
	}
	
	private void Update()
	{
		scrollBar.scrollValue = 1.0f / (extendedMTotalLines - 5) * mScroll;
		updateSelectionPosition();
	}
	
	public string getItem(int visibleIndex)
	{
		return mParagraphs[(int)mScroll + visibleIndex].text;
	}
	
	public int getIndex(string text)
	{
		int i = mParagraphs.Count;
		// Searches from the end, so when names repeat the last matching index is returned.
		while (i-- > 0)
		{
			if (mParagraphs[i].text.Equals(text))
			{
				return i;
			}
		}
		
		return -1;
	}
	
	public void setSelectedIndex(int index)
	{
		// Turns a visible row into an absolute index: row 2 at scroll 3 selects paragraph 5.
		selectedIndex = index + (int)mScroll;
		updateSelectionPosition();
		ensureVisible();
	}
	
	public void updateSelectionPosition()
	{
		int diff = selectedIndex - (int)mScroll;
		// Hides the highlight when the selection lies outside the five visible rows.
		if (diff < 0 || diff >= 5)
		{
			NGUITools.SetActive(selection.gameObject, false);
		}
		else
		{
			selection.transform.localPosition = new Vector3(selection.transform.localPosition.x, selectionBaseY - selectionBaseHeight * diff, selection.transform.localPosition.z);
			NGUITools.SetActive(selection.gameObject, true);
		}
	}
	
	public void ensureVisible()
	{
		if (selectedIndex >= 0)
		{
			if (selectedIndex < extendedMScroll)
			{
				extendedMScroll = selectedIndex;
			}
			else if (selectedIndex >= extendedMScroll + 5)
			{
				// Scrolls so the selection sits on the bottom row: selection 9 at scroll 2 moves
				// the scroll to 5, showing rows 5 to 9.
				extendedMScroll = selectedIndex - 4;
			}
		}
	}
}
