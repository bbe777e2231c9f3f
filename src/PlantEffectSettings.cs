/*
 * Serializable effect data for one state: which effect to play at each step of its lifecycle and
 * an offset from the plant's position where it appears. BaseState reads these, and
 * EffectTypes.None skips an effect.
 */
using System;
using UnityEngine;

[Serializable]
public class	Position
{
	public float x = 0f;
	public float y = 0f;
	public float z = 0f;

	private	Vector3	_vector3 = new Vector3();

	/// <summary>
	/// Vector3 is a struct, so the reused field is returned as a copy and callers cannot change it
	/// through this property.
	/// </summary>
	public Vector3	vector3
	{
		get
		{
			_vector3.Set(x, y, z);
			return _vector3;
		}
	}
}

[Serializable]
public class PlantEffectSettings
{
	public EffectTypes	_onActivateEffectType;
	public EffectTypes	_onBeforeApplyEffectType;
	public EffectTypes	_onBreakBeforeApplyEffectType;
	public EffectTypes	_onAfterApplyEffectType;
	public EffectTypes	_onDeactivateEffectType;

	/// <summary>
	/// Stays null unless set in serialized data; BaseState adds it to the plant position on every
	/// effect call.
	/// </summary>
	public Position _effectPosition = null;

	public EffectTypes	onActivateEffectType
	{
		get { return _onActivateEffectType; }
		set { _onActivateEffectType = value; }
	}

	public EffectTypes	onBeforeApplyEffectType
	{
		get {return _onBeforeApplyEffectType;} 
		set {_onBeforeApplyEffectType = value;}
	}

	public EffectTypes	onBreakBeforeApplyEffectType
	{
		get { return _onBreakBeforeApplyEffectType;} 
		set {_onBreakBeforeApplyEffectType = value;}
	}

	public EffectTypes	onAfterApplyEffectType
	{
		get { return _onAfterApplyEffectType; }
		set { _onAfterApplyEffectType = value; }
	}

	public EffectTypes	onDeactivateEffectType
	{
		get { return _onDeactivateEffectType; }
		set { _onDeactivateEffectType = value; }
	}

	public Position effectPosition
	{
		get
		{
			return _effectPosition;
		}
	}
}
