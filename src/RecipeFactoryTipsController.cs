/*
 * Shows recipe-factory tips in two variants, normal and working, each loaded from its own prefab
 * on first use and then kept. The variant the base TipsController gets through goTip depends on
 * whether the model's factory is working. Selecting a variant also makes it the base's shared
 * _cachedTips and _goTip. A left click on a working factory shows the working tips, places them
 * and their arrow through the layout controller, and releases them after disappearWorkingTime
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class RecipeFactoryTipsController : TipsController
{
	private GOTips _normalTips;

	private GOTips _workingTips;

	private RecipeFactoryDataModel _recipeFactoryModel;

	public string workingTipsPrefabName = "gui.tips.recipe.factory.working.prefab";

	public float disappearWorkingTime = 0.5f;

	protected override GameObject goTip
	{
		get
		{
			return this._GetGOTip();
		}
	}

	public void ShowWorkingTips()
	{
		this._ShowWorkingTips();
	}

	/// <summary>
	/// The factory state is read on every access, so the chosen variant follows the factory as it
	/// starts or stops working.
	/// </summary>
	private RecipeFactoryTipsController.RecipeFactoryTipsTypes tipsType
	{
		get
		{
			if (this.recipeFactoryModel.factory.isWorking)
			{
				return RecipeFactoryTipsController.RecipeFactoryTipsTypes.Working;
			}
			return RecipeFactoryTipsController.RecipeFactoryTipsTypes.Normal;
		}
	}

	/// <summary>
	/// Cast from the base _model on first read; the as-cast yields null for another model type, and
	/// a null result is tried again on the next read.
	/// </summary>
	private RecipeFactoryDataModel recipeFactoryModel
	{
		get
		{
			if (this._recipeFactoryModel == null)
			{
				this._recipeFactoryModel = (this._model as RecipeFactoryDataModel);
			}
			return this._recipeFactoryModel;
		}
	}

	private GameObject _GetGOTip()
	{
		return this._GetGOTip(this.tipsType);
	}

	private GameObject _GetGOTip(RecipeFactoryTipsController.RecipeFactoryTipsTypes type)
	{
		switch (type)
		{
		case RecipeFactoryTipsController.RecipeFactoryTipsTypes.Normal:
		default:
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
		case RecipeFactoryTipsController.RecipeFactoryTipsTypes.Working:
			if (this._workingTips == null)
			{
				this._workingTips = this._InitTips(this.workingTipsPrefabName);
			}
			else
			{
				this._cachedTips = this._workingTips;
			}
			this._goTip = this._workingTips.gameObject;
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

	private void _ShowWorkingTips()
	{
		this._GetGOTip(RecipeFactoryTipsController.RecipeFactoryTipsTypes.Working);
		if (this._layoutController != null)
		{
			TipsPosition tipsPosition = this._layoutController.CalculatePosition(this.cachedTips);
			if (tipsPosition != null)
			{
				// The position is the parent's world position plus the layout offset. Only the
				// arrow's x and y are replaced, so its local z is kept.
				Vector3 position = this.cachedTips.cachedTransform.parent.position + tipsPosition.tipsPosition;
				this.cachedTips.cachedTransform.position = position;
				position = this.cachedTips.spriteArrow.transform.localPosition;
				position.x = tipsPosition.arrowPosition.x;
				position.y = tipsPosition.arrowPosition.y;
				this.cachedTips.spriteArrow.transform.localPosition = position;
				// The sector factor is multiplied component-wise with the arrow's captured base
				// scale; for instance, a factor of (-1,1,1) on a base of (2,2,1) gives (-2,2,1).
				Vector3 arrowScale = TipsLayoutController.ArrowScale(tipsPosition.tipsSector);
				arrowScale.x *= this.cachedTips.baseArrowScale.x;
				arrowScale.y *= this.cachedTips.baseArrowScale.y;
				arrowScale.z *= this.cachedTips.baseArrowScale.z;
				this.cachedTips.spriteArrow.transform.localScale = arrowScale;
			}
		}
		this._cachedTips.ShowTips();
		// Started by name, which lets Unity's StopCoroutine with the same name halt it.
		base.StartCoroutine("_HideWorkingTips");
	}

	private IEnumerator _HideWorkingTips()
	{
		yield return base.StartCoroutine(this._Timer(0f, this.disappearWorkingTime));
		this._ReleaseTips();
		yield break;
	}

	protected override void _Start()
	{
		base._Start();
		// Clicks are hooked only when the base provides an input dispatcher; ShowWorkingTips stays
		// callable either way.
		if (this.inputDispatcher != null)
		{
			this.inputDispatcher.onClick += this.ClickHandler;
		}
	}

	private void ClickHandler(int btnIndex)
	{
		// Button index 0 is checked, and an idle factory ignores clicks.
		if (btnIndex == 0 && this.recipeFactoryModel.factory.isWorking)
		{
			this.ShowWorkingTips();
		}
	}

	private enum RecipeFactoryTipsTypes
	{
		None,
		Normal,
		Working
	}
}
