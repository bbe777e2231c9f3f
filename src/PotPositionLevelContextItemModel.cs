/*
 * Adds the pot position's free flag to the saved item model.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PotPositionLevelContextItemModel : LevelContextItemModel
{
	public bool isFree;
}
