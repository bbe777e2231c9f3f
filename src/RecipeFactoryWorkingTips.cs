/*
 * A tip for a working factory that shows the target recipe's name. ShowTips rewrites the name
 * before showing, so a target changed since Init is picked up. Each time the object is enabled, a
 * coroutine waits one frame, sizes the background to the recipe label's height and moves both
 * labels to match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ==================================================================================== //
public class RecipeFactoryWorkingTips : GOTips
{
	public DeepGroupController	deepController;
	public RecipeFactory		factory;
	
	public UILabel		labelRecipeTitle;
	
	private RecipeFactoryDataModel	_model;
	// ------------------------------------------------------------------------------------ //
	/// <summary />
	public override GODataModel model
	{
		get
		{
			return _model;
		}
		set
		{
			_model = value as RecipeFactoryDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	public override void Init()
	{
		base.Init();

		if (_model == null)
		{
			return;
		}
		
		Recipe targetRecipe = _model.factory.targetRecipe;
		if (targetRecipe != null)
		{
			labelRecipeTitle.text = targetRecipe.name;
		}
		
		if (deepController != null) deepController.Init();
	}
	// ------------------------------------------------------------------------------------ //
	public override void ShowTips()
	{
		{
			Recipe targetRecipe = _model.factory.targetRecipe;
			if (targetRecipe != null)
			{
				labelRecipeTitle.text = targetRecipe.name;
			}
		}
		base.ShowTips();
	}
	// ------------------------------------------------ //
	private void OnEnable()
	{
		// Started by name, so StopCoroutine("UpdateBackground") can stop it.
		StartCoroutine("UpdateBackground");
	}
	// ------------------------------------------------ //
	IEnumerator UpdateBackground()
	{
		// Waits one frame before reading labelRecipeTitle.relativeSize, so the measurement is
		// taken after this frame's updates.
		yield return 0;
		
		Vector3 lastScale = spriteBackground.transform.localScale;
		// Height is 50 plus 25 for each unit of the label's relative height; a relativeSize.y of 2
		// gives 100.
		spriteBackground.transform.localScale = new Vector3(lastScale.x, 50f + labelRecipeTitle.relativeSize.y * 25, lastScale.z);

		Transform labelWork = transform.FindChild("label.title").transform;
		// Places "label.title" 25 below the background's top edge, at y = height/2 - 25 (25 for
		// height 100), and the recipe label 15 below that (10).
		labelWork.localPosition += new Vector3(0, spriteBackground.transform.localScale.y / 2 - 25 - labelWork.localPosition.y, 0);
		labelRecipeTitle.transform.localPosition += new Vector3(0, labelWork.localPosition.y - 15 - labelRecipeTitle.transform.localPosition.y, 0);
	}
}
