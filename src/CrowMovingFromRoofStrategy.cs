/*
 * Sends the crow to a point beyond a screen edge, taken from the descriptor's attackingSide or
 * picked at random when it is Any; no landing clip plays at the end.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CrowMovingFromRoofStrategy : CrowMovingStrategy
{
	public CrowMovingFromRoofStrategy()
	{
	}

	#region implemented abstract members of PetStrategy
	
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowMovingFromRoof; } }

	protected override bool _Init()
	{
		crow = (this.pet as PetCrow);

		AttackingSideTypes side = crow.data.attackingSide;

		if(side == AttackingSideTypes.Any)
		{
			side = (AttackingSideTypes)UnityEngine.Random.Range(0, (int)AttackingSideTypes.Any);
		}

		Vector3 position = CrowMovingStrategy._SideToPosition(side);

		// Blocks clicks in PetCrow._CanHit until _Stop clears it.
		crow.runtimeData.movingFromRoof = true;

		// After a scare the crow is already airborne, as PetCrow._Scare notes, so the takeoff clip
		// is skipped then.
		bool blNeedTakeoff = !crow.runtimeData.isScared;

		crow.runtimeData.isScared = false;

		return this.Init(new List<Vector3>(){position}, false, blNeedTakeoff, crow.data.flyingSpeed);
	} 
	
	protected override void _Stop()
	{
		crow.runtimeData.movingFromRoof = false;
		base._Stop();
	}

	#endregion
	#region implemented abstract members of PetStrategy
	#endregion
}
