/*
 * Builds the entry program: an attack run, then a move to the roof, with the crow first placed at
 * an off-screen side point.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowStartProgram : PetProgram {

	private PetCrow crow;

	private PetProgramStep _nextStep;
	
	public CrowStartProgram() { }

	#region implemented abstract members of PetProgram
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowStartProgram; } }

	protected override bool _Init()
	{
		crow = pet as PetCrow;

		steps = new List<PetProgramStep>(2);

		PetProgramStep step = null;

		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowStartAtackingProgram;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		step = new PetProgramStep();
		step.strategyType = PetStrategyTypes.CrowMovingToRoof;
		step._repeatTimes = 0;
		step.randomRepeat = false;
		steps.Add(step);

		AttackingSideTypes side = crow.data.attackingSide;
		
		if(side == AttackingSideTypes.Any)
		{
			side = (AttackingSideTypes)Random.Range(0, (int)AttackingSideTypes.Any);
		}
		
		Vector3 position = CrowMovingStrategy._SideToPosition(side);
		
		crow.cachedTransform.localPosition = position;

		return true;
	}
	
	/// <summary>
	/// A step that completes also completes the whole program. The roof step therefore runs only
	/// when the first step stops early and the crow was not kicked away, and every other early stop
	/// ends the program.
	/// </summary>
	protected override void StepStopHandler (Pet pet, PetStrategy strategy)
	{
		_RemoveStepHandlers(strategy);

		if(!strategy.completed)
		{
			if(_currentStepIndex == 0 && !crow.runtimeData.kickAway && _NextStep(steps[1])) { return; }
			
			Stop();
		}
		else
		{
			Complete();
		}
	}
	#endregion
}
