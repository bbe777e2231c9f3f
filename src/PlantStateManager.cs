/*
 * Runs a plant's states in list order. It builds one state per descriptor, keeps the index of the
 * current one, and forwards lifecycle and apply calls only to it while it is active; in
 * AfterUpdate it deactivates a finished state and activates the next. Once the index passes the
 * end, currentState is null and every call does nothing. It also estimates the time left until
 * fruit is ready from the durations of the states up to the next GatherFruit state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlantStateManager : IStateManager
{
	public float	delayToSwitchAnimation	= 0f;

	public	List<PlantStateDescriptor> _stateDescriptors = null;
	public	int	_currentStateIndex;

	/// <summary>
	/// Time left: the summed durations from the current state on, minus the time the current state
	/// has already run; -1 when no state is current.
	/// </summary>
	public float ripeTime
	{
		get
		{
			BaseState bs = currentState;
			if(bs == null) return -1f;
			else
			{
				return baseRipeTime - bs.runtimeData.durationCounter;
			}				
		}
	}

    private float _cachedRipeTime = -2f;
    /// <summary>
    /// Example: a current Grow of 10, a NeedWater with no time limit, a Grow of 5, then GatherFruit
    /// gives 15; states with duration -1 are skipped and the sum stops at the first GatherFruit.
    /// </summary>
    private float baseRipeTime
    {
        get 
		{
			// -2 marks "not computed"; the sum is cached from the current index on.
			if(_cachedRipeTime == -2f)
			{
				bool done = true;
				BaseState state = null;
				_cachedRipeTime = 0f;
				for(int i = currentStateIndex; i < cachedPlantStates.Count; ++i)
				{
					state = this[i];
					if(state != null)
					{
						done = false;
						if(state.stateDescriptor.stateType != PlantStateTypes.GatherFruit)
						{
							if(state.stateDescriptor.stateSettings.duration == -1) continue;
							else _cachedRipeTime += state.stateDescriptor.stateSettings.duration;
						}
						else break;
					}
					else 
					{
						_cachedRipeTime = -1f;
					}
				}

				if(done) _cachedRipeTime = -1f;
			}    
			return _cachedRipeTime;
		}
		set
		{
			_cachedRipeTime = value;
			if(_cachedRipeTime < 0) _cachedRipeTime = 0;
		}
    }

	[HideInInspector]
	public	Plant	_plant	= null;

	public Plant	plant
	{
		get { return _plant; }
		set { _plant = value; }
	}
	
	public List<PlantStateDescriptor>	stateDescriptors
	{
		get
		{
			if (_stateDescriptors == null)
			{
				_stateDescriptors = new List<PlantStateDescriptor>();
			}
			
			return _stateDescriptors;
		}
		set
		{	
			_stateDescriptors	= value;
			// Clearing the cache makes the states rebuild from the new list.
			_cachedPlantStates = null;
		}
	}
	
	public int	currentStateIndex
	{
		get { return _currentStateIndex; }
	}
	
	public BaseState	currentState
	{
		get { return this[currentStateIndex]; }
	}
	
	[HideInInspector]
	public List<BaseState>	_cachedPlantStates	= null;
	public	List<BaseState>	cachedPlantStates
	{
		get
		{
			// Rebuilding creates fresh state objects, so their runtime data is lost whenever the
			// descriptor count changes.
			if (_cachedPlantStates == null || _cachedPlantStates.Count != stateDescriptors.Count)
			{
				_cachedPlantStates	= _InitCache(stateDescriptors);
			}
			
			return _cachedPlantStates;
		}
	}
	
	/// <summary>
	/// A state's uid equals its list index, since StateFactory assigns it from the cache size;
	/// out-of-range values give null rather than throwing.
	/// </summary>
	public BaseState	this[int uid]
	{
		get
		{
			if (uid < 0 || uid >= cachedPlantStates.Count)
			{
				return null;
			}
			
			return cachedPlantStates[uid];
		}
	}

	#region System logic

	public void	Activate()
	{
		if (currentState == null)
			return;
		
		// An already active state is not restarted.
		if (currentState.isActive == true)
			return;
		currentState.Activate();
	}
	
	public void	BeforeApply(AvailableAction action, float duration)
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.BeforeApply(action, duration);
	}

	public void BreakBeforeApply(AvailableAction action, float duration)
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.BreakBeforeApply(action, duration);
	}
	
	public bool	ApplyAction(AvailableAction action)
	{
		if (currentState == null)
			return false;
		
		if (currentState.isActive == false)
			return false;
		
		return currentState.ApplyAction(action);
	}
	
	public void	AfterApply(AvailableAction action, float duration)
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.AfterApply(action, duration);
	}
	
	public void	UpdateState()
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.UpdateState();
	}
	
	public void	AfterUpdate()
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.AfterUpdate();

		// A finished state hands on to the next one.
		if (currentState.isDone)
		{
			currentState.Deactivate(false);
			_currentStateIndex++;
			// The ripe-time sum was computed from the old index, so it must be recomputed.
			_cachedRipeTime = -2f;
			// Past the last state this does nothing, since currentState is then null.
			Activate();
		}
	}
	
	public void	Deactivate(bool force)
	{
		if (currentState == null)
			return;
		
		if (currentState.isActive == false)
			return;
		
		currentState.Deactivate(force);
	}

	private List<BaseState>	_InitCache(List<PlantStateDescriptor> cachingData)
	{
		List<BaseState>	cache		= new List<BaseState>(cachingData.Count);
		BaseState		currentState;
		
		foreach (PlantStateDescriptor	psd in cachingData)
		{
			// cache.Count is the index the new state will have.
			currentState	= StateFactory.CreateState(cache.Count, psd, this);
			cache.Add(currentState);
		}
		
		return cache;
	}
	
	#endregion
}
