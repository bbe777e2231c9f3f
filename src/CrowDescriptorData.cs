/*
 * Per-crow tuning handed to PetCrow.data and read by the crow's strategies and programs for
 * speeds, timings and the odds and limits of its raids.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Service;

[Serializable]
public class CrowDescriptorData
{
	public List<FruitTypes> fruitAttackingPriority;

	public float jumpingSpeed = 30.0f;

	public float flyingSpeed = 100.0f;

	public float eatingTime = 3.0f;

	/// <summary>
	/// Clicks closer together than this are ignored by PetCrow.Hit.
	/// </summary>
	public float minIntervalBetweenHits;

	public int hitsToScare = 1;

	public float landingTime = 1.0f;

	public float takeoffTime = 1.0f;

	public float scaringMovingTime = 0.15f;

	public float scaringPeckingTime = 1.0f;

	public int scaredToKickAway = 1;

	public Vector3 targetPlantShift;

	public float idleTime = 15f;
		
	public AttackingSideTypes attackingSide = AttackingSideTypes.Any;

	public Vector3 shadowShift;

	public float shadowCof;

	public float resizeShadowCof;

	public int maxAttackCount = -1;

	/// <summary>
	/// Percent chance, checked after each completed idle program, that the crow attacks instead of
	/// idling again.
	/// </summary>
	public int attackingChance = 30;

	public float timeToRunAway = 50f;

	public float runAwayTimeOut = 10f;

	public float movingAroundTimeOut = 15f;

	public float watchingTime = 10f;
}
