/*
 * Tracks how many seeds are left for a seed tip and raises SeedCountChanged, with the model, old
 * count and new count, whenever the count changes. When useState is assigned, the count is that
 * state's remaining uses, refreshed after each successful action through the handler subscribed in
 * Awake. Otherwise, the count is the filled amount of the tool behind a tool-type condition state.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeedDataModel : GODataModel
{
	public override List<string> texts
	{
		get
		{
			return new List<string>(new string[]
			{
				this.titleSeed
			});
		}
	}

	public SeedDataModel.SeedCountChangedHandler onSeedCountChanged
	{
		get
		{
			return this._onSeedCountChanged;
		}
		set
		{
			this._onSeedCountChanged = value;
		}
	}

	public int seeds
	{
		get
		{
			return this._seedCount;
		}
		set
		{
			if (this._seedCount != value)
			{
				int seedCount = this._seedCount;
				this._seedCount = value;
				this._FireSeedCountChangedEvent(seedCount, value);
			}
		}
	}

	public override void SetValue(ConditionState state, bool activated)
	{
		if (this.useState != null)
		{
			// useState takes priority over the passed state, and activated is not read. For
			// example, 10 times to complete with 3 done gives 7 seeds.
			this.seeds = this.useState.countOfTimesToComplete - this.useState.timesCounter;
		}
		else if (state != null && state.actionController.actionControllerType == ActionControllerTypes.Tool)
		{
			// Only tool-type controllers are read; a null state or any other controller type
			// leaves the count unchanged.
			this.seeds = (state.actionController as ToolActionController).tool.filled;
		}
	}

	private void ApplyActionSuccessfulHandler(AbstractState state, AvailableAction action)
	{
		if (this.useState != null)
		{
			this.SetValue(this.useState, true);
		}
		else
		{
			// Without useState, the state that fired is used; one that is not a ConditionState
			// arrives as null and is skipped.
			this.SetValue(state as ConditionState, true);
		}
	}

	private void _FireSeedCountChangedEvent(int oldValue, int newValue)
	{
		this._DispatchEvent(this._onSeedCountChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "SeedDataModel.SeedCountChanged");
	}

	private void Awake()
	{
		if (this.useState != null)
		{
			this.useState.onApplyActionSuccessful += new StateDispatcher.ApplyActionSuccessfulHandler(this.ApplyActionSuccessfulHandler);
		}
	}

	public UIAtlas spriteIconAtlas;

	public string titleSeed;

	public string spriteIconName;

	public ConditionState useState;

	private event SeedDataModel.SeedCountChangedHandler _onSeedCountChanged;

	private int _seedCount;

	public delegate void SeedCountChangedHandler(SeedDataModel model, int oldValue, int newValue);
}
