/*
 * Mutable state of one crow, shared by PetCrow and its strategies; PetCrow._Reset clears the raid
 * counters and ticket on deactivation.
 */
using UnityEngine;
using System;
using Service;

[Serializable]
public class CrowRuntimeData
{
	public Ticket ticket;
	
	/// <summary>
	/// -1 means no ticket, just as -1 in timeLastHit means no hit yet.
	/// </summary>
	public int ticketUid = -1;

	public float hitsCounter;

	public float scaredCounter;

	public float timeLastHit = -1f;

	public int baseLayer;

	public uint uid;

	public int index = -1;

	public bool flying = true;

	public bool isNormal;

	public int attackingCounter = 0;

	public bool kickAway = false;

	public bool hit;

	public bool landingOn;

	public bool takingOff;

	public bool movingToRoof;

	public bool movingFromRoof;

	public bool scaring;

	public bool isBroken;

	public float idleStartTime = -1f;

	public bool isScared = false;

	public string previousPrefix = string.Empty;
}
