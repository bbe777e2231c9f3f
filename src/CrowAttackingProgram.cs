/*
 * Builds the attack program: two steps run in order, first a flight to a target plant, which
 * claims a ticket, then a peck on it, which needs that ticket.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowAttackingProgram : PetProgram {

	public CrowAttackingProgram() {}

	#region implemented abstract members of PetProgram

	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowAtackingProgram; } }

	protected override bool _Init()
	{
		steps = new List<PetProgramStep>(2);
		
		PetProgramStep step = null;
		
		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowMovingToTargetPlant;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);
		step = new PetProgramStep();
		// Must follow the move step, because CrowAttackPeckStrategy fails to init without the
		// ticket that the move claimed.
		step.strategyType = PetStrategyTypes.CrowAttackPeck;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		return true;
	}
	#endregion
}
