/*
 * A tip showing only a quest's description: setting model casts it to PanelQuestItemDataModel and
 * calls Init, which writes _model.quest.data.description into the label.
 */
using UnityEngine;

// ==================================================================================== //
public class PanelQuestTips : GOTips
{
	public UILabel labelDescription;

	private PanelQuestItemDataModel _model;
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
			// Any other model type leaves _model null.
			_model = value as PanelQuestItemDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
    public override void Init()
    {
		base.Init();
		labelDescription.text = _model.quest.data.description;
    }	
}
