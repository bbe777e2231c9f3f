/*
 * Base for plant states that wait for a player action: it seals the apply sequence, so subclasses
 * can only hook in through the _Custom methods. ApplyAction succeeds only for a state that is
 * active, unpaused and unfinished, and only when the incoming action equals the one it expects.
 * Each success counts toward the state's completion, which the state manager then acts on.
 */
using System;
using Service;
using UnityEngine;

public	abstract class ActionState : BaseState
{
	#region System properties

	/// <summary>
	/// Overrides BaseState.availableAction, so events fired from action states carry the required
	/// action.
	/// </summary>
	public override AvailableAction availableAction
	{
		get { return runtimeData.availableAction; }
	}

	#endregion
	
	#region System logic

	/// <summary>
	/// The status icon is hidden while the action is being applied; the subclass hook runs before
	/// the base plays its before-apply effect.
	/// </summary>
	public sealed override void	BeforeApply(AvailableAction action, float duration)
	{
        stateManager.plant.ShowStatusIcon(false);

        _CustomBeforeApply(action, duration);

        base.BeforeApply(action, duration);
	}

    /// <summary>
    /// Breaking off restores the icon that BeforeApply hid.
    /// </summary>
    public sealed override void BreakBeforeApply(AvailableAction action, float duration)
    {
        stateManager.plant.ShowStatusIcon(true);
		
		_CustomBreakBeforeApply(action, duration);
        
        base.BreakBeforeApply(action, duration);
    }
	
	/// <summary>
	/// The guard runs before the hook, so a wrong tool or a paused state leaves the counters
	/// untouched and returns false.
	/// </summary>
	public sealed override bool	ApplyAction(AvailableAction action)
	{
		if (_CanProceed(action) == false)
			return false;

		return _CustomApply(action);
	}

	public sealed override void AfterApply(AvailableAction action, float duration)
	{
		_CustomAfterApply(action, duration);

		base.AfterApply(action, duration);
	}
	
	protected	virtual void _CustomBeforeApply(AvailableAction action, float duration)
	{}

	protected virtual void _CustomBreakBeforeApply(AvailableAction action, float duration)
	{}

	/// <summary>
	/// Goes through the timesCounter setter, so reaching timesToComplete marks the state done;
	/// overrides should call this to keep that counting.
	/// </summary>
	protected virtual bool _CustomApply(AvailableAction action)
	{
		runtimeData.timesCounter++;
		return true;
	}

	protected virtual void _CustomAfterApply(AvailableAction action, float duration)
	{}

	protected bool	_IsAllowedAction(AvailableAction action)
	{
		return action.Equals(availableAction);
	}
	
	protected bool	_CanProceed(AvailableAction action)
	{
		return 	isDone == false && 
				isActive == true && 
				isPaused == false &&
				_IsAllowedAction(action) == true;
	}
	#endregion
}
