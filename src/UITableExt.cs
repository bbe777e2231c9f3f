/*
 * Lays out a UITable whose children can be ordered by name or by one of three shop-item rules
 * chosen by sortType. The children getter gathers child transforms into the cached mChildren list,
 * leaves out inactive ones when hideInactive is set, and sorts only when sorted is on. The three
 * static comparers take each child's ShopItem and pass both to ProductBuyDescriptor.Compare along
 * with the matching sort type.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Very simple script that keeps children of a UITable in line.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Table")]
public class UITableExt : UITable
{
	public enum SortTypes
	{
		SortByName,
		SortByPrice,
		SortByFruit,
		SortByOrderPrice,
	}
	
	public SortTypes sortType;
	
	private int _cursor;
	
	public int cursor
	{
		get{
			return _cursor;
		}
		set{
			_cursor = value;
		}
	}
	
	/// <summary>
	/// Return a sorted list of transforms.
	/// </summary>

	public override List<Transform> children
	{
		get
		{
			// The list is rebuilt only while empty; otherwise the cached list and its old order
			// are returned.
			if (mChildren.Count == 0)
			{
				Transform myTrans = transform;
				mChildren.Clear();
				
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform child = myTrans.GetChild(i);
					if (child && child.gameObject)
					{
						if (!hideInactive || NGUITools.GetActive(child.gameObject))
							mChildren.Add(child);
					}
				}
				
				if (sorted)
					switch(sortType)
					{
					case SortTypes.SortByName:
						mChildren.Sort(SortByName);
						break;
					case SortTypes.SortByPrice:
						mChildren.Sort(SortByPrice);
						break;
					case SortTypes.SortByFruit:
						// SortByFruit uses the price-groups comparer; any unlisted value falls
						// back to sorting by name.
						mChildren.Sort(SortByPriceGroups);
						break;
					case SortTypes.SortByOrderPrice:
						mChildren.Sort(SortByOrderPrice);
						break;
					default:
						mChildren.Sort(SortByName);
						break;
					}
			}
			return mChildren;
		}
	}
	
	/// <summary>
	/// Each comparer reads the ShopItem component from both transforms and lets the sort type pick
	/// the comparison rule.
	/// </summary>
	static public int SortByPrice(Transform a, Transform b)
	{
		return ProductBuyDescriptor.Compare(a.GetComponent<ShopItem>(), b.GetComponent<ShopItem>(), SortTypes.SortByPrice);
	}
	
	static public int SortByPriceGroups(Transform a, Transform b)
	{
		return ProductBuyDescriptor.Compare(a.GetComponent<ShopItem>(), b.GetComponent<ShopItem>(), SortTypes.SortByFruit);
	}	
	
	static public int SortByOrderPrice(Transform a, Transform b)
	{
		return ProductBuyDescriptor.Compare(a.GetComponent<ShopItem>(), b.GetComponent<ShopItem>(), SortTypes.SortByOrderPrice);
	}	
}
