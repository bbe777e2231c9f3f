/*
 * A shop category component; AddLots takes lot descriptors and a warehouse flag.
 */
using UnityEngine;

public class ShopCategoryController : MonoBehaviour
{
	public void AddLots(LotDescriptor[] lots, bool toWarehouse)
	{
	}
}
