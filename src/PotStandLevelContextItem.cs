/*
 * Copies a pot stand's settings and its state manager's start state into a level model and back,
 * so that the level context can save and restore them.
 */
using UnityEngine;

public class PotStandLevelContextItem : LevelContextItem
{
	public PotStand potStand;
	public StateManager stateManager;
	
	private PotStandLevelContextItemModel _localModel;
	
	public override LevelContextItemModel model 
	{
		get 
		{
			// Creates the typed model on first access and stores it in both the base field and the
			// typed field.
			if (_model == null)
			{
				_model = _localModel = new PotStandLevelContextItemModel();
			}
			return _model;
		}
	}
	
	private PotStandLevelContextItemModel localModel 
	{
		get 
		{
			if (_localModel == null)
			{
				_localModel = model as PotStandLevelContextItemModel;
			}
			return _localModel;
		}
	}
	
	public override void UpdateModel()
	{
		localModel.broken = potStand.broken;
		localModel.rotate = potStand.rotate;
		localModel.loadPosition = potStand.loadPosition;
		localModel.savePosition = potStand.savePosition;
		
		// Outside play mode the configured start state is saved; during play the current state is
		// saved, so a restore resumes from it.
		if (!Application.isPlaying)
		{
			localModel.startStateIndex = stateManager.startStateIndex;
		}
		else
		{
			localModel.startStateIndex = stateManager.currentStateIndex;
		}
		
		base.UpdateModel();
	}
	
	public override void UpdateView()
	{
		potStand.broken = localModel.broken;
		potStand.rotate = localModel.rotate;
		potStand.loadPosition = localModel.loadPosition;
		potStand.savePosition = localModel.savePosition;
		
		stateManager.startStateIndex = localModel.startStateIndex;
		
		base.UpdateView();
	}
}
