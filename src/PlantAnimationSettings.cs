/*
 * Serializable animation data for one state: the type named in the state's animation string and
 * the delay before Plant switches to that animation.
 */
using System;
using UnityEngine;

[Serializable]
public class PlantAnimationSettings
{
	public PlantAnimationTypes	_animationType;
	public float				_delayToSwitchAnimation	= 0f;

	public PlantAnimationTypes	animationType
	{
		get { return _animationType; }
		set { _animationType = value; }
	}

	public float				delayToSwitchAnimation
	{
		get { return _delayToSwitchAnimation; }
		set { _delayToSwitchAnimation = value; }
	}
}
