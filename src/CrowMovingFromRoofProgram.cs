/*
 * Pet program whose _Init builds a new step list on each call, with two steps in order: the crow
 * moving off the roof, then pecking.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowMovingFromRoofProgram : PetProgram {

	PetCrow crow;

	public override PetStrategyTypes type {
		get { return PetStrategyTypes.CrowMovingFromRoofProgram; }
	}

	protected override bool _Init () {

		// The as cast leaves crow null, without throwing, when the pet is not a PetCrow.
		crow = pet as PetCrow;

		steps = new List<PetProgramStep>();
		PetProgramStep step = null;

		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowMovingFromRoof;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowPeck;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		return true;
	}

}
