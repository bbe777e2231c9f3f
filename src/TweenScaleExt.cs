/*
 * Lets a scale tween look up its parent UITable again, only when updateTable is set.
 */
using UnityEngine;

public class TweenScaleExt: TweenScale 
{
	public void RefindParentTable()
	{
		if (updateTable)
		{
			mTable = NGUITools.FindInParents<UITable>(gameObject);
		}
	}
}
