/*
 * Common behaviour of one plant stage: it keeps its descriptor and lazily built runtime data,
 * plays configured effects on activation, deactivation and each apply step, and completes either
 * by time or by count. PlantStateManager calls Activate, then UpdateState and AfterUpdate each
 * tick, and Deactivate once the state reports done. Subclasses react through the protected _Custom
 * hooks, which run between the flag changes and the effect calls. At most one looping effect is
 * held per state, in _effect, and any held effect is released before another plays.
 */
using Service;
using System;
using UnityEngine;

[Serializable]
public class BaseState : IStateManager, IState
{
    public PlantStateDescriptor	_stateDescriptor	= null;
    /// <summary>
    /// Created on first access through runtimeData when nothing was assigned.
    /// </summary>
    public RuntimeStateData		_runtimeStateData	= null;

    #region System variables

    private	PlantStateManager	_stateManager		= null;
	private Effect				_effect				= null;
	#endregion

	#region System properties
	public bool	isDone
	{
		get { return runtimeData.isDone; }	
	}
	
	public bool	isPaused
	{
		get { return runtimeData.isPaused; }	
	}
	
	public bool	isActive
	{
		get { return runtimeData.isActive; }	
	}
	

	public virtual AvailableAction	availableAction
	{
		// Returns null here, so game events fired from non-action states carry no action;
		// ActionState overrides this with its own.
		get{ return null; }
	}

	public bool Locked
	{
		get{ return stateManager.plant.Locked; }
		set{ stateManager.plant.Locked = value; }
	}

	public Transform ownerTransform
	{
		get { return stateManager.plant.cachedTransform; }
	}
	
	public PlantStateDescriptor	stateDescriptor
	{
		get	{ return _stateDescriptor; }
		set	{ _stateDescriptor = value; }
	}

	public PlantStateManager	stateManager
	{
		get	{ return _stateManager; }
		set { _stateManager = value; }
	}
	

	/// <summary>
	/// Lazily creates the data and links it back to this state, which RuntimeStateData needs to
	/// reach the plant and the descriptor; subclass constructors reach it before stateManager is
	/// set.
	/// </summary>
	public RuntimeStateData	runtimeData
	{
		get
		{
			if (_runtimeStateData == null)
			{
				_runtimeStateData				= new RuntimeStateData();
				_runtimeStateData.currentState	= this;
			}
			
			return _runtimeStateData;
		}
	}
	#endregion
	
	#region System logic
	/// <summary>
	/// Resets every flag and counter first, so a reactivated state starts over; the start time
	/// recorded here is what UpdateState measures elapsed time from. The icon is shown last, after
	/// the state is active.
	/// </summary>
	public void	Activate()
	{
		runtimeData.Reset();
		runtimeData.startTime	= GameService.instance.currentTime;
		runtimeData.isActive	= true;
        
		stateManager.plant.ShowWeed(false);

		_CustomBeforeActivateEvent();

		// Passing -1 keeps the effect's own duration.
		_PlayEffect(stateDescriptor.effectSettings.onActivateEffectType, 
					stateManager.plant.cachedTransform.position + stateDescriptor.effectSettings.effectPosition.vector3, -1f);

		_CustomAfterActivateEvent();

        stateManager.plant.ShowStatusIcon(true);
	}

	public virtual void	ForceComplete()
	{
		runtimeData.isDone		= true;
	}
	
	public void	Pause()
	{
		runtimeData.isPaused = true;
	}
	public void	Resume()
	{
		runtimeData.isPaused = false;
	}
	public void	Reset()
	{
		runtimeData.isDone = false;
		runtimeData.isPaused = false;
	}
	/// <summary>
	/// A looping effect still held by this state is stopped and released before the deactivate
	/// effect plays. The force flag is not used here.
	/// </summary>
	public void	Deactivate(bool force)
	{
        stateManager.plant.ShowStatusIcon(false);
		_ReleaseEffect();

		runtimeData.isActive	= false;
		
		_CustomBeforeDeactivateEvent();

		_PlayEffect(stateDescriptor.effectSettings.onDeactivateEffectType, 
					stateManager.plant.cachedTransform.position + stateDescriptor.effectSettings.effectPosition.vector3, -1f);

		_CustomAfterDeactivateEvent();
	}

	public void	UpdateState()
	{
		// A duration of -1 means the state never finishes by time and waits for another kind of
		// completion, such as an action.
		if (stateDescriptor.stateSettings.duration == -1f)
		{
			return;
		}

		if (isDone)
		{
			return;
		}
		
		// The durationCounter setter clamps to duration, so with duration 5, start 10 and current
		// time 15.2 the counter becomes 5, the check below passes, timesCounter goes up and the
		// state is marked done.
		runtimeData.durationCounter	= GameService.instance.currentTime - runtimeData.startTime;

		if (runtimeData.durationCounter >= stateDescriptor.stateSettings.duration)
		{
			runtimeData.timesCounter++;
			runtimeData.isDone			= true;
		}
	}
	
	public virtual void	BeforeApply(AvailableAction action, float duration)
	{
		_PlayEffect(stateDescriptor.effectSettings.onBeforeApplyEffectType, 
					stateManager.plant.cachedTransform.position + stateDescriptor.effectSettings.effectPosition.vector3, duration);
	}

	public virtual void BreakBeforeApply(AvailableAction action, float duration)
	{
		_PlayEffect(stateDescriptor.effectSettings.onBreakBeforeApplyEffectType, 
					stateManager.plant.cachedTransform.position + stateDescriptor.effectSettings.effectPosition.vector3, duration);
	}
	
	/// <summary>
	/// Non-action states accept no action.
	/// </summary>
	public virtual bool	ApplyAction(AvailableAction action)
	{
		return false;
	}
	
	public virtual void	AfterApply(AvailableAction action, float duration)
	{
		_PlayEffect(stateDescriptor.effectSettings.onAfterApplyEffectType, 
					stateManager.plant.cachedTransform.position + stateDescriptor.effectSettings.effectPosition.vector3, duration);
	}

	public void	AfterUpdate()
	{}

	protected virtual void	_CustomBeforeActivateEvent()
	{}
	
	protected virtual void	_CustomAfterActivateEvent()
	{}

	protected virtual void	_CustomBeforeDeactivateEvent()
	{}
	
	protected virtual void	_CustomAfterDeactivateEvent()
	{}
	
	/// <summary>
	/// Builds an event with a single component of count 1 of the plant's fruit type, priced in
	/// money as a simple fruit, and carrying availableAction, which is null unless an ActionState
	/// overrides it.
	/// </summary>
	protected void	_FireGameEvent(GameEventTypes geType, GameEventCategories geCategory, GameEventThrow geThrow)
	{
		GameEvent	ge		= new GameEvent(geType, geCategory, geThrow, availableAction);
		ge.components		= new ProductComponent[] {new ProductComponent()};
		ge.components[0].count = 1;
		ge.components[0].componentType = stateManager.plant.model.fruitType;

			
		ge.count			= ge.components[0].count;
			ge.targetFruitType	= ge.components[0].componentType;
			ge.currencyType		= CurrencyTypes.Money;
			ge.productType		= ProductTypes.SimpleFruit;

		GameService.instance.gameProgress.eventDispatcher.FireEvent(ge);
	}

	/// <summary>
	/// EffectTypes.None plays nothing and leaves a held effect in place. A looping effect is
	/// started and kept so _ReleaseEffect can stop it later; a one-shot effect is handed to the
	/// effect manager and the reference dropped, so this state never stops it. A duration of -1
	/// leaves the effect's configured duration.
	/// </summary>
	private void	_PlayEffect(EffectTypes effectType, Vector3 effectPosition, float duration)
	{
		if (effectType == EffectTypes.None)
		{
			return;	
		}

		_ReleaseEffect();
		
		if (GameService.instance.effectManager.GetEffect(effectType, effectPosition, out _effect))
		{
			// Parenting to the plant makes the effect follow it.
			_effect.go.transform.parent		= stateManager.plant.cachedTransform;
			_effect.go.transform.position	= effectPosition;

			if (_effect.effectDescriptor.loop)
			{
				_effect.Start();
			}
			else
			{
				if (duration != -1f)
				{
					_effect.duration = duration;
				}

				GameService.instance.effectManager.PlayControlledEffect(_effect, 0f);
				
				_effect = null;
			}
		}
	}
	
	private void	_ReleaseEffect()
	{
		if (_effect != null)
		{
			_effect.Stop();
			GameService.instance.effectManager.ReleaseEffect(_effect);
			_effect = null;
		}
	}

	#endregion
}
