/*
 * Serializable inspector data for one tutorial NPC replica, named by questName.
 */
using UnityEngine;

[System.Serializable]
public class TutorialNPCSettings
{
	public string questName;
	public bool showOkButton;
	public NPCSide npcSide;
	public Vector3 npcReplicaPosition;
	public bool npcReplicRelativePosition=false;
	public bool dynamicReplica=false;
	public TipsSector arrowSide;
	public float returnTime=2.0f;
}
