/*
 * Holds a plant's display state for its tip: title, harvest limit and progress, duration and its
 * counter, available action and water level. Each counter setter raises its change event only when
 * the value differs, passing the model, old value and new value to the base _DispatchEvent. States
 * feed values in through the SetValue overloads; -1 is written to the harvest and duration fields
 * for infinite or inactive states. Awake caches the Plant, subscribes to the fruit-ready state's
 * successful actions and calls Reset to load starting values.
 */
using System;
using System.Collections.Generic;
using Service;
using UnityEngine;

public class PlantDataModel : GODataModel
{
	/// <summary>
	/// Only the plant name is offered as text.
	/// </summary>
	public override List<string> texts
	{
		get
		{
			return new List<string>(new string[]
			{
				this.plantName
			});
		}
	}

	/// <summary>
	/// Assigning replaces every handler of the underlying event; use += through the property to add
	/// one.
	/// </summary>
	public PlantDataModel.WaterCapacityChangedHandler onWaterCapacityChanged
	{
		get
		{
			return this._onWaterCapacityChanged;
		}
		set
		{
			this._onWaterCapacityChanged = value;
		}
	}

	public PlantDataModel.HarvestChangedHandler onHarvestChanged
	{
		get
		{
			return this._onHarvestChanged;
		}
		set
		{
			this._onHarvestChanged = value;
		}
	}

	public PlantDataModel.DurationChangedHandler onDurationChanged
	{
		get
		{
			return this._onDurationChanged;
		}
		set
		{
			this._onDurationChanged = value;
		}
	}

	public PlantDataModel.ActionChangedHandler onActionChanged
	{
		get
		{
			return this._onActionChanged;
		}
		set
		{
			this._onActionChanged = value;
		}
	}

	public float waterCapacityCounter
	{
		get
		{
			return this._waterCapacityCounter;
		}
		set
		{
			if (this._waterCapacityCounter != value)
			{
				float waterCapacityCounter = this._waterCapacityCounter;
				this._waterCapacityCounter = value;
				// Negative values are stored as 0, but the event gets the unclamped value. For
				// example, setting -5 when 3 is stored leaves 0 and reports (3, -5).
				if (this._waterCapacityCounter < 0f)
				{
					this._waterCapacityCounter = 0f;
				}
				this._FireWaterCapacityChangedEvent(waterCapacityCounter, value);
			}
		}
	}

	public Plant plant
	{
		get
		{
			return this._plant;
		}
	}

	public string title
	{
		get
		{
			return this._title;
		}
		set
		{
			this._title = value;
		}
	}

	/// <summary>
	/// Harvest limit; -1 when the fruit-ready state is infinite or inactive.
	/// </summary>
	public int harvest
	{
		get
		{
			return this._harvest;
		}
		set
		{
			this._harvest = value;
		}
	}

	public int harvestCounter
	{
		get
		{
			return this._harvestCounter;
		}
		set
		{
			if (this._harvestCounter != value)
			{
				int harvestCounter = this._harvestCounter;
				this._harvestCounter = value;
				this._FireHarvestChangedEvent(harvestCounter, value);
			}
		}
	}

	public float duration
	{
		get
		{
			return this._duration;
		}
		set
		{
			this._duration = value;
		}
	}

	public float durationCounter
	{
		get
		{
			return this._durationCounter;
		}
		set
		{
			if (this._durationCounter != value)
			{
				float durationCounter = this._durationCounter;
				this._durationCounter = value;
				this._FireDurationChangedEvent(durationCounter, value);
			}
		}
	}

	public AvailableAction action
	{
		get
		{
			return this._action;
		}
		set
		{
			if (this._action != value)
			{
				AvailableAction action = this._action;
				this._action = value;
				this._FireActionChangedEvent(action, value);
			}
		}
	}

	public void Reset()
	{
		// Needs a Plant component on the same object; only the description is taken from the fruit
		// settings.
		FruitSettings settings = GameService.instance.fruitSettingsManager.GetSettings(base.GetComponent<Plant>().fruit);
		this.title = settings.rndQuestTipsDescription;
		if (this.stateRepinFruitReady != null)
		{
			// Without a fruit-ready state, the harvest fields keep their current values.
			this.harvest = ((!this.stateRepinFruitReady.isInfinity) ? this.stateRepinFruitReady.completeLimit : -1);
			this.harvestCounter = ((!this.stateRepinFruitReady.isInfinity) ? this.stateRepinFruitReady.completedCounter : -1);
		}
		// Duration values stay at -1 until a TimeState is activated.
		this.duration = -1f;
		this.durationCounter = -1f;
	}

	/// <summary>
	/// Both statistic overrides only forward to the base.
	/// </summary>
	public override void AddStatistic(ConditionState state, int count)
	{
		base.AddStatistic(state, count);
	}

	public override void RemoveStatistic(ConditionState state, int count)
	{
		base.RemoveStatistic(state, count);
	}

	public override void SetValue(RepinFruitReadyState state, bool activated)
	{
		// Deactivation and infinite states both give -1 for the limit and the counter.
		if (activated)
		{
			if (!state.isInfinity)
			{
				this.harvest = state.completeLimit;
				this.harvestCounter = state.completedCounter;
			}
			else
			{
				this.harvest = -1;
				this.harvestCounter = -1;
			}
		}
		else
		{
			this.harvest = -1;
			this.harvestCounter = -1;
		}
	}

	public override void SetValue(ConditionState state, bool activated)
	{
		if (activated)
		{
			this.action = state.availableAction;
		}
		else
		{
			// Clearing the action passes null to listeners as the new value.
			this.action = null;
		}
	}

	public override void SetValue(TimeState state, bool activated)
	{
		if (activated)
		{
			// Keeps one timer among several states. A different state replaces the cached one when
			// the cached one is inactive or has a longer duration. For example, with an active 60
			// s state cached, a new 30 s state takes over, while a new 90 s state is ignored.
			if (this._cachedTimeState != null)
			{
				if (!this._cachedTimeState.Equals(state) && (!this._cachedTimeState.isActive || this._cachedTimeState.durationTime > state.durationTime))
				{
					this._cachedTimeState = state;
				}
			}
			else
			{
				this._cachedTimeState = state;
			}
			this.duration = this._cachedTimeState.durationTime;
			this.durationCounter = this._cachedTimeState.durationCounter;
		}
		else
		{
			// Any deactivation clears the cache, whichever state was cached.
			this._cachedTimeState = null;
			this.duration = -1f;
			this.durationCounter = -1f;
		}
	}

	private void _FireWaterCapacityChangedEvent(float oldValue, float newValue)
	{
		this._DispatchEvent(this._onWaterCapacityChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "PlantDataModel.WaterCapacityChanged");
	}

	private void _FireHarvestChangedEvent(int oldValue, int newValue)
	{
		this._DispatchEvent(this._onHarvestChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "PlantDataModel.HarvestChanged");
	}

	private void _FireDurationChangedEvent(float oldValue, float newValue)
	{
		this._DispatchEvent(this._onDurationChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "PlantDataModel.DurationChanged");
	}

	private void _FireActionChangedEvent(AvailableAction oldValue, AvailableAction newValue)
	{
		this._DispatchEvent(this._onActionChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "PlantDataModel.ActionChanged");
	}

	private void ApplyActionSuccessfulHandler(AbstractState state, AvailableAction action)
	{
		// Sets the counter one past the state's completedCounter, so 2 becomes 3.
		this.harvestCounter = state.completedCounter + 1;
	}

	protected void Awake()
	{
		this._plant = base.GetComponent<Plant>();
		if (this.stateRepinFruitReady != null)
		{
			this.stateRepinFruitReady.onApplyActionSuccessful += new StateDispatcher.ApplyActionSuccessfulHandler(this.ApplyActionSuccessfulHandler);
		}
		// Reset runs after subscribing, so the model starts from the fruit-ready state's current
		// counters.
		this.Reset();
	}

	private void OnDestroy()
	{
	}

	public UIAtlas spriteIconAtlas;

	public string plantName;

	public string spriteIconName;

	public RepinFruitReadyState stateRepinFruitReady;

	private event PlantDataModel.WaterCapacityChangedHandler _onWaterCapacityChanged;

	private event PlantDataModel.HarvestChangedHandler _onHarvestChanged;

	private event PlantDataModel.DurationChangedHandler _onDurationChanged;

	private event PlantDataModel.ActionChangedHandler _onActionChanged;

	private Plant _plant;

	private string _title;

	private int _harvest = -1;

	private int _harvestCounter = -1;

	/// <summary>
	/// The default of 1 is replaced by -1 when Reset runs in Awake.
	/// </summary>
	private float _duration = 1f;

	private float _durationCounter;

	private AvailableAction _action;

	private TimeState _cachedTimeState;

	private float _waterCapacityCounter;

	private bool _died;

	public delegate void WaterCapacityChangedHandler(PlantDataModel model, float oldValue, float newValue);

	public delegate void HarvestChangedHandler(PlantDataModel model, int oldValue, int newValue);

	public delegate void DurationChangedHandler(PlantDataModel model, float oldValue, float newValue);

	public delegate void ActionChangedHandler(PlantDataModel model, AvailableAction oldValue, AvailableAction newValue);
}
