/*
 * Serializable description of one plant state: its type, which StateFactory maps to a state class,
 * and its completion, animation and effect settings.
 */
using System;
using UnityEngine;

[Serializable]
public class StateSettings
{
	/// <summary>
	/// The state is done once timesCounter reaches this count; the default of 1 means one accepted
	/// action or one elapsed duration.
	/// </summary>
	public int		_timesToComplete	= 1;
	/// <summary>
	/// -1 means no time limit, and UpdateState then skips the time check.
	/// </summary>
	public float	_duration			= -1f;
	
	public	int timesToComplete
	{
		get { return _timesToComplete; }
		set { _timesToComplete = value; }
	}

	public float duration
	{
		get { return _duration; }
		set { _duration = value; }
	}
}

[Serializable]
public class PlantStateDescriptor
{
	public string				name;

	[HideInInspector]
	public int					_uid			= -1;

	public PlantStateTypes		_stateType;
	public StateSettings		_stateSettings	= null;
	public PlantAnimationSettings _animationSettings = null;
	public PlantEffectSettings	_effectSettings	= null;

	[HideInInspector]
	public Service.FruitTypes	_exportFruitType= Service.FruitTypes.None;
					 	
	public int	uid
	{
		get { return _uid; }
		set { _uid = value; }
	}
	
	public PlantStateTypes		stateType
	{
		get { return _stateType; }
		set { _stateType = value; }
	}
	
	public PlantAnimationSettings animationSettings
	{
		get { return _animationSettings; }
	}
	
	public PlantEffectSettings	effectSettings
	{
		get { return _effectSettings; }
	}

	public StateSettings	stateSettings
	{
		get { return _stateSettings; }
	}
}
