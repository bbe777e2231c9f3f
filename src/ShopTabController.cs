/*
 * Switches the visible shop tab by shelf type, tab object or index; every path ends in the index
 * overload, which validates, applies the tutorial lock unless forced, then shows one tab and hides
 * the previous one.
 */
using UnityEngine;

public class ShopTabController : MonoBehaviour 
{

	public ShopTab[]	tabs;
	public int 			startActiveTabIndex;
	/// <summary>
	/// -1 means nothing is shown yet; the first switch then shows or hides every tab and stamps
	/// each with its index.
	/// </summary>
	public int			currentTabIndex = -1;

	public void SetActiveTab(ShelfTypes shelfType, bool force = false)
	{
		int tabIndex = _ShelfTypeToTabIndex(shelfType);
		if(tabIndex != -1)
			SetActiveTab(tabIndex, force);
	}

	public void SetActiveTab(ShopTab tab, bool force = false)
	{
		// A tab still at -1 has not been stamped yet, so it is found by reference, and force is
		// not passed on.
		if(tab.tabIndex == -1)
		{
			for(int index = 0, count = tabs.Length; index < count; index++)
			{
				if(tabs[index] == tab)
				{
					SetActiveTab(index, false);
					break;
				}
			}
		}
		else
		{
			SetActiveTab(tab.tabIndex, force);
		}
	}

	public void SetActiveTab(int index, bool force = false)
	{
		if(currentTabIndex == index)
			return;

		if(index < 0 || index >= tabs.Length)
			return;

		if(!force && !_CheckTutorialLockAction(tabs[index]))
			return;

		if(currentTabIndex == -1)
		{
			for(int i = 0, count = tabs.Length; i < count; i++)
			{
				if(i == index)
					tabs[i].Show();
				else
					tabs[i].Hide();

				tabs[i].tabIndex = i;
			}
		}
		else
		{
			// Hide current tab
			tabs[currentTabIndex].Hide();
			// Show new tab
			tabs[index].Show();
		}

		currentTabIndex = index;
	}

	private int _ShelfTypeToTabIndex(ShelfTypes shelfType)
	{
		for(int index = 0, count = tabs.Length; index < count; index++)
		{
			if(tabs[index].shopShelf.shelfType == shelfType)
				return index;
		}

		return -1;
	}

	private bool _CheckTutorialLockAction(ShopTab tab)
	{
		TutorialQuestRenderer tqr = Service.QuestsService.instance.tutorialQuestRenderer;
		// While the tutorial arrow is shown with actions locked, a tab passes only if one of its
		// tutorial controllers shows an arrow.
		if (tqr != null && tqr.isArrowShown && tqr.isLockedAction)
		{
			if(tab.tutorialControllers != null && tab.tutorialControllers.Count > 0)
			{
				foreach(TutorialController tc in tab.tutorialControllers)
				{
					if(tc.isArrowShown) return true;
				}
				return false;
			}
			return false;
		}
		
		return true;
	
	}
}
