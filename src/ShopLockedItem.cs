/*
 * Refreshes the linked ShopItem's state each time this object is enabled.
 */
using UnityEngine;

public class ShopLockedItem : MonoBehaviour
{
	public UISprite lockedSprite;

	public ShopItem shopItem;

	private void OnEnable()
	{
		this.shopItem.UpdateItemState();
	}
}
