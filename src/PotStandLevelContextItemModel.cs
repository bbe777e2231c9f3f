/*
 * Saved item model for a pot stand, holding its flags and start state index.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PotStandLevelContextItemModel : LevelContextItemModel
{
	public bool loadPosition;
	public bool savePosition;
	public bool rotate;
    public bool broken;
	public int startStateIndex;
}
