/*
 * Builds the idle program that the crow runs between attacks: it stamps idleStartTime, then
 * watches for watchingTime, then hops to a random field cell with takeoff and landing.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class CrowIdleProgram : PetProgram {

	private PetCrow crow;

	public CrowIdleProgram() { }
	 
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowIdleProgram; } }

	private PetProgramStep _nextStep;
	
	protected override bool _Init()
	{
		crow = pet as PetCrow;

		crow.runtimeData.idleStartTime = GameService.instance.currentTime;

		steps = new List<PetProgramStep>();
		
		PetProgramStep step;
		
		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowWatch;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowRandomMoving;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		return true;
	}
}
