/*
 * Hops the crow to a random field cell, with column and row each drawn from 10 to 30 and clamped
 * into the field, playing takeoff and landing clips around the flight.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CrowRandomMovingStrategy : CrowMovingStrategy
{

	public CrowRandomMovingStrategy()
	{
		
	}
	#region implemented abstract members of PetStrategy

	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowRandomMoving; } }

	protected override bool _Init()
	{
		crow = (this.pet as PetCrow);

		AttackingSideTypes side = crow.data.attackingSide;
		
		if(side == AttackingSideTypes.Any)
		{
			side = (AttackingSideTypes)UnityEngine.Random.Range(0, (int)AttackingSideTypes.Any);
		}
		
		Vector3 randomPos = _RandomPosition(crow.cachedTransform.localPosition, 10, 30, 10, 30);
		
		return this.Init(new List<Vector3>(){randomPos}, true, true, crow.data.flyingSpeed);
	}

	#endregion
}
