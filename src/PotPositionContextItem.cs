/*
 * Pot position item that carries the position's isFree flag into and out of its model. The
 * overridden getter creates the model as the position-specific type, and localModel returns it
 * cast to that type.
 */
using UnityEngine;

public class PotPositionContextItem : LevelContextItem
{
    public PotPosition potPosition;

    private PotPositionLevelContextItemModel _localModel;
    public override LevelContextItemModel model
    {
        get { 
            if ( _model == null ) {
                _model = _localModel = new PotPositionLevelContextItemModel();
            }
            return _model;
        }
    }

    private PotPositionLevelContextItemModel localModel
    {
        get { 
            if ( _localModel == null ) {
                _localModel = model as PotPositionLevelContextItemModel;
            }
            return _localModel;
        }
    }

    public override void UpdateModel ()
    {
        localModel.isFree = potPosition.isFree;
        base.UpdateModel();
    }

    public override void UpdateView ()
    {
        potPosition.isFree = localModel.isFree;
        base.UpdateView();
    }
}
