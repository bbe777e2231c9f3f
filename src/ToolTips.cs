/*
 * A tool tip showing the tool's name. Init runs base Init and then the virtual _CustomInit, which
 * subclasses can override to fill more fields through the protected _model.
 */
using UnityEngine;

// ==================================================================================== //
public class ToolTips : GOTips
{
	public UILabel labelTitle;

	protected ToolDataModel _model;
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
			_model = value as ToolDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
	public override void Init()
	{
		base.Init();		
		_CustomInit();
	}

	// ------------------------------------------------------------------------------------ //
	protected virtual void _CustomInit()
	{
		// Expects _model to be set; any non-ToolDataModel assignment leaves it null.
		labelTitle.text = _model.toolName;
	}
}
