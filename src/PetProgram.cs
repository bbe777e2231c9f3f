using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A strategy made of steps run one after another, each step a strategy of its own made by
/// PetStrategyFactory. A step that stops unfinished stops the program; the program completes when
/// the last step completes.
/// </summary>
public abstract class PetProgram : PetStrategy
{
	public List<PetProgramStep> steps;

	protected int _currentStepIndex = -1;

	private int _repeatCounter;

	#region implemented abstract members of PetStrategy

	/// <summary>
	/// Fills steps.
	/// </summary>
	protected abstract override bool _Init();

	/// <summary>
	/// The running step makes itself the pet's current strategy, so the pet updates and stops the
	/// step itself.
	/// </summary>
	protected override void _Start()
	{
		_currentStepIndex = -1;

		if (!_NextStep(steps[0]))
		{
			Stop();
		}
	}

	#endregion

	/// <summary>
	/// Makes, inits and starts the strategy of step; false when its Init fails. Moving to another
	/// step sets how many times that step repeats.
	/// </summary>
	protected bool _NextStep(PetProgramStep step)
	{
		int index = steps.IndexOf(step);
		if (index != _currentStepIndex)
		{
			_currentStepIndex = index;
			_repeatCounter = step.randomRepeat ? Random.Range(0, step._repeatTimes + 1) : step._repeatTimes;
		}

		PetStrategy strategy = PetStrategyFactory.instance.CreatePetStrategy(pet, step.strategyType, step);
		if (!strategy.Init(pet))
		{
			return false;
		}

		strategy.onStop += StepStopHandler;
		strategy.Start();
		return true;
	}

	protected void _RemoveStepHandlers(PetStrategy strategy)
	{
		strategy.onStop -= StepStopHandler;
	}

	/// <summary>
	/// A completed step repeats while repeats are left, then the next step runs; after the last one
	/// the program completes.
	/// </summary>
	protected virtual void StepStopHandler(Pet pet, PetStrategy strategy)
	{
		_RemoveStepHandlers(strategy);

		if (!strategy.completed)
		{
			Stop();
			return;
		}

		if (_repeatCounter > 0)
		{
			_repeatCounter--;
			if (!_NextStep(steps[_currentStepIndex])) { Stop(); }
			return;
		}

		if (_currentStepIndex < steps.Count - 1)
		{
			if (!_NextStep(steps[_currentStepIndex + 1])) { Stop(); }
			return;
		}

		Complete();
	}
}
