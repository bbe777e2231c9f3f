/*
 * Always places shop-item tips at the first candidate, whatever tips object is passed in. Awake
 * finds the ShopItem and UIDragCamera on the same GameObject. When the inspector set no
 * candidates, Awake supplies two default top placements.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItemTipsLayoutController : TipsLayoutController
{
	private ShopItem _shopItem;

	private UIDragCamera _uiDragCamera;

	private UIViewport _uiViewport;

	public override TipsPosition CalculatePosition(GOTips tips)
	{
		return this.baseTipsPositions[0];
	}

	private UIViewport uiViewport
	{
		get
		{
			if (this._uiViewport == null)
			{
				// Resolved on first read from the draggable camera of the UIDragCamera found in
				// Awake.
				this._uiViewport = this._uiDragCamera.draggableCamera.GetComponent<UIViewport>();
			}
			return this._uiViewport;
		}
	}

	private void Awake()
	{
		this._shopItem = base.GetComponent<ShopItem>();
		this._uiDragCamera = base.GetComponent<UIDragCamera>();
		if (this.baseTipsPositions.Length != 0)
		{
			return;
		}
		this.baseTipsPositions = new TipsPosition[]
		{
			new TipsPosition(new Vector3(76f, 140f, 0f), new Vector3(-67f, -82f, -7f), TipsSector.TopRight),
			new TipsPosition(new Vector3(-76f, 140f, 0f), new Vector3(67f, -82f, -7f), TipsSector.TopLeft)
		};
	}
}
