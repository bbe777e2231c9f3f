/*
 * Manages two tip variants for a neighbour box, normal and short, each created from its own prefab
 * on first use and reused after that. Selecting a variant makes it the base TipsController's
 * shared _goTip and _cachedTips, so later base calls act on that variant. ShowShortTips switches
 * to the short variant, places it relative to a given world point through the layout controller
 * and shows it. It then starts a coroutine that releases it through the base class after
 * disappearShortTime seconds.
 */
using System.Collections;
using UnityEngine;

public class NeighbourBoxTipsController : TipsController
{
	private GOTips _normalTips;

	private GOTips _shortTips;

	public string shortTipsPrefabName = "gui.tips.neighbor.box.short.prefab";

	public float disappearShortTime = 0.5f;

	/// <summary>
	/// The base class reads this property, and it always selects the normal variant, so any base
	/// access switches back from the short tips.
	/// </summary>
	protected override GameObject goTip
	{
		get
		{
			return this._GetGOTip();
		}
	}

	public void ShowShortTips(Vector3 basePosition)
	{
		this._ShowShortTips(basePosition);
	}

	private GameObject _GetGOTip()
	{
		return this._GetGOTip(NeighbourBoxTipsController.NeighborBoxTipsTypes.Normal);
	}

	private GameObject _GetGOTip(NeighbourBoxTipsController.NeighborBoxTipsTypes type)
	{
		switch (type)
		{
		case NeighbourBoxTipsController.NeighborBoxTipsTypes.Normal:
		default:
			// _InitTips already sets _cachedTips, so only the reuse branch has to set it here.
			if (this._normalTips == null)
			{
				this._normalTips = this._InitTips(this.prefabName);
			}
			else
			{
				this._cachedTips = this._normalTips;
			}
			this._goTip = this._normalTips.gameObject;
			break;
		case NeighbourBoxTipsController.NeighborBoxTipsTypes.Short:
			if (this._shortTips == null)
			{
				this._shortTips = this._InitTips(this.shortTipsPrefabName);
			}
			else
			{
				this._cachedTips = this._shortTips;
			}
			this._goTip = this._shortTips.gameObject;
			break;
		}
		return this._goTip;
	}

	private GOTips _InitTips(string tipsPrefabName)
	{
		GameObject tipsObject = Service.ResourcesService.instance.resourceManager.LoadFromResources(tipsPrefabName) as GameObject;
		tipsObject.transform.parent = this.parentObject;
		tipsObject.transform.localPosition = Vector3.zero;
		tipsObject.transform.localScale = Vector3.one;
		this._cachedTips = tipsObject.GetComponent<GOTips>();
		this._cachedTips.model = this._model;
		this._cachedTips.HideTips();
		this._cachedTips.baseArrowScale = this._cachedTips.spriteArrow.transform.localScale;
		return this._cachedTips;
	}

	private void _ShowShortTips(Vector3 basePosition)
	{
		this._GetGOTip(NeighbourBoxTipsController.NeighborBoxTipsTypes.Short);
		if (this._layoutController != null)
		{
			TipsPosition tipsPosition = this._layoutController.CalculatePosition(this.cachedTips);
			if (tipsPosition != null)
			{
				// The layout offset is added to basePosition, not to the parent's position, and
				// the arrow sprite is not moved or rescaled here.
				this.cachedTips.cachedTransform.position = basePosition;
				Vector3 position = this.cachedTips.cachedTransform.position + tipsPosition.tipsPosition;
				this.cachedTips.cachedTransform.position = position;
			}
		}
		this._cachedTips.ShowTips();
		base.StartCoroutine(this._HideShortTips());
	}

	private IEnumerator _HideShortTips()
	{
		yield return base.StartCoroutine(this._Timer(0f, this.disappearShortTime));
		this._ReleaseTips();
		yield break;
	}

	private enum NeighborBoxTipsTypes
	{
		None,
		Normal,
		Short
	}
}
