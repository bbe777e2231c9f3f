/*
 * A seed tip: Init copies the title, seed count, icon atlas and sprite from the SeedDataModel, and
 * AddHandlers subscribes to onSeedCountChanged so the count label follows later changes while the
 * model is set.
 */
using UnityEngine;

// ==================================================================================== //
public class SeedTips : GOTips
{
	public UILabel	labelTitle;
	public UISprite spriteIcon;
	public UILabel	labelSeedCount;
	
	private SeedDataModel _model;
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
			// Any other model type leaves _model null, and Init runs on every assignment.
			_model = value as SeedDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
	public override void Init()
	{
		base.Init();
		
		labelTitle.text		= _model.titleSeed;
		labelSeedCount.text	= _model.seeds.ToString();
		
		// set sprite icon
		spriteIcon.atlas	= _model.spriteIconAtlas;
		spriteIcon.spriteName = _model.spriteIconName;

	}	
	// ------------------------------------------------------------------------------------ //
	public override void AddHandlers()
	{
		_model.onSeedCountChanged += SeedCountChangedHandler;
	}
	// ------------------------------------------------------------------------------------ //
	private void SeedCountChangedHandler(SeedDataModel seedModel, int oldValue, int newValue)
	{
		// Only the new count is shown; the old value is ignored.
		labelSeedCount.text = newValue.ToString();
	}
}
