/*
 * Brings the crow in: it is placed at an off-screen side point, then flies to a random field cell
 * and lands there, with no takeoff clip.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CrowMovingToRoofStrategy : CrowMovingStrategy
{
	public CrowMovingToRoofStrategy()
	{
	}

	#region implemented abstract members of PetStrategy
	
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowMovingToRoof; } }

	protected override bool _Init()
	{
		crow = (this.pet as PetCrow);

		AttackingSideTypes side = crow.data.attackingSide;

		if(side == AttackingSideTypes.Any)
		{
			side = (AttackingSideTypes)UnityEngine.Random.Range(0, (int)AttackingSideTypes.Any);
		}

		Vector3 position = CrowMovingStrategy._SideToPosition(side);

		// With no arguments the cell may be anywhere on the field.
		Vector3 roofPosition = _RandomPosition();

		crow.cachedTransform.localPosition = position;

		crow.runtimeData.movingToRoof = true;

		return this.Init(new List<Vector3>(){roofPosition}, true, false, crow.data.flyingSpeed);
	} 
	
	protected override void _Start()
	{
		base._Start();
	}
	
	protected override void _Stop()
	{
		crow.runtimeData.movingToRoof = false;
		// This stop time starts the timeToRunAway clock that PetCrow._NormalWorkflow checks after
		// each idle program.
		crow.crowMoveToRoofTime = Service.GameService.instance.currentTime;
		base._Stop();
	}	

	#endregion
	#region implemented abstract members of PetStrategy
	#endregion
}
