/*
 * Runs the crow's bite on its target plant: on start it locks and pauses the plant state held by
 * the crow's ticket and loops the bite clip, then times the peck as CrowPeckStrategy does.
 * Completing force-completes that plant state, while an early stop only releases it.
 */
using UnityEngine;

public class CrowAttackPeckStrategy : CrowPeckStrategy
{
	public CrowAttackPeckStrategy()
	{
	}
	
	public override PetStrategyTypes type
	{
		get
		{
			return PetStrategyTypes.CrowAttackPeck;
		}
	}
	
	protected override bool _Init()
	{
		this.crow = (this.pet as PetCrow);

		if (crow.runtimeData.ticket == null)
		{
			return false;
		}
		
		this._LockTarget(true);
		this._PauseTarget(true);
		this.crow.runtimeData.attackingCounter++;
		this.crow._animationController.PlayAnimation(this.animationPrefix, true, 1f);
		// The peck lasts eatingTime and each AdditionalAction adds scaringPeckingTime, so
		// eatingTime 3 with one hit at 1 ends after 4.
		return this.Init(this.crow.data.eatingTime, this.crow.data.scaringPeckingTime);
	}

	protected override void _Stop()
	{
		// After completion _Complete has already released the plant.
		if (!base.completed)
		{
			this._LockTarget(false);
			this._PauseTarget(false);
		}
	}

	protected override void _Complete()
	{
		this._LockTarget(false);
		this._PauseTarget(false);
		crow.runtimeData.ticket.ownerState.ForceComplete();
	}
	
	private void _PauseTarget(bool isPaused)
	{
		if (isPaused)
		{
			crow.runtimeData.ticket.ownerState.Pause();

		}
		else
		{
			crow.runtimeData.ticket.ownerState.Resume();
		}
	}
	
	private void _LockTarget(bool isLocked)
	{
		if (isLocked)
		{
			crow.runtimeData.ticket.ownerState.Locked = true;
		}
		else
		{
			crow.runtimeData.ticket.ownerState.Locked = false;
		}
	}
}
