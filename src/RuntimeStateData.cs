/*
 * Mutable per-state progress: flags, completion counters, start time, ticket id and the action the
 * state expects. It reaches the plant and descriptor through currentState, so that link must be
 * set before animationName, timesCounter or durationCounter are used.
 */
using Service;
using System;
using UnityEngine;

[Serializable]
public class RuntimeStateData
{
	public	bool	isPaused		= false;
	public	bool	isDone			= false;
	public	bool	isActive		= false;

	public	AvailableAction _availableAction;

	public	int		_timesCounter	= 0;
	public	float	_durationCounter= 0;

	public	float	_startTime		= 0f;
	public  int		_ticketUid		= -1;
	
	private AbstractAction _abstractAction = null;

	private BaseState _currentState		= null;

	private string _animationName;
	public	string	animationName
	{
		get
		{
			if (_animationName == null)
			{
                // Built once and cached, for example "Pepper.X" for Pepper4R with animation type
                // X; Reset does not clear it.
                _animationName = string.Format("{0}.{1}", (plant.model.fruitType != FruitTypes.Pepper4R ? plant.model.fruitType.ToString() : "Pepper") , stateDescriptor.animationSettings.animationType.ToString());
			}

			return _animationName;
		}
	}
	
	public AbstractAction	abstractAction
	{
		get
		{
			if (_abstractAction == null)
			{
				// Created once from availableAction, so changing the action afterwards does not
				// change it.
				_abstractAction	= ActionsService.instance.actionFactory.CreateAction(availableAction, null);	
			}
			
			return _abstractAction;
		}
	}

	public	AvailableAction	availableAction
	{
		get
		{
			if (_availableAction == null)
			{
				_availableAction	= new AvailableAction();
			}

			return _availableAction;
		}
	}

	public int	timesCounter
	{
		get { return _timesCounter; }
		set 
		{
			// Only increases are accepted; on reaching timesToComplete the value is clamped and
			// the state marked done, so with 3 to complete, setting 3 stores 3 and sets isDone.
			if (_timesCounter >= value)
				return;

			_timesCounter = value;
			
			if (_timesCounter >= stateDescriptor.stateSettings.timesToComplete)
			{
				_timesCounter	= stateDescriptor.stateSettings.timesToComplete;
				isDone			= true;
			}
		}
	}

	public float durationCounter
	{
		get { return _durationCounter; }
		set
		{
			// Also accepts only increases, clamped to the configured duration.
			if (_durationCounter >= value)
				return;

			_durationCounter	= value;
			
			if (_durationCounter > stateDescriptor.stateSettings.duration)
			{
				_durationCounter = stateDescriptor.stateSettings.duration;
			}
		}
	}

	public float startTime
	{
		get { return _startTime; }
		set { _startTime = value; }
	}

	public	BaseState	currentState
	{
		get { return _currentState; }
		set { _currentState = value; }
	}

	public int	ticketUid
	{
		get { return _ticketUid; }
		set { _ticketUid = value; }
	}

	private	Plant	plant
	{
		get	{ return currentState.stateManager.plant; }
	}

	private PlantStateDescriptor	stateDescriptor
	{
		get	{ return currentState.stateDescriptor; }
	}
	
	/// <summary>
	/// Writes the backing fields directly because the setters would ignore any decrease. The
	/// expected action and animation name are kept.
	/// </summary>
	public void	Reset()
	{
		isPaused		= false;
		isActive		= false;
		isDone			= false;
		
		_timesCounter	= 0;
		_durationCounter= 0;
		_startTime		= 0;
		_ticketUid		= -1;
	}
	
	
}
