/*
 * Pot item whose model also carries the pot's start state index. The overridden model getter
 * creates the pot-specific model type, and localModel returns that model cast to it.
 */
using UnityEngine;

public class PotLevelContextItem : LevelContextItem
{
    public Pot pot;

    private PotLevelContextItemModel _localModel;
    public override LevelContextItemModel model
	{
        get { 
            if ( _model == null ) {
                _model = _localModel = new PotLevelContextItemModel();
            }
            return _model;
        }
	}

    private PotLevelContextItemModel localModel
    {
        get { 
            if ( _localModel == null ) {
                _localModel = model as PotLevelContextItemModel;
            }
            return _localModel;
        }
    }

    public override void UpdateModel ()
    {
        var actionController = pot.GetComponentInChildren<PotActionController>();
        // Outside play mode the configured start state is saved; during play the current state is
        // saved, so a loaded level resumes where the pot was.
        if ( Application.isPlaying == false ) {
            localModel.startStateIndex = actionController.stateManager.startStateIndex;
        } else {
            localModel.startStateIndex = actionController.stateManager.currentStateIndex;
        }
        base.UpdateModel();
    }

    public override void UpdateView ()
    {
        pot.GetComponentInChildren<PotActionController>().stateManager.startStateIndex = localModel.startStateIndex;
        base.UpdateView();
    }
}
