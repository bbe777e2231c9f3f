/*
 * Pot item model that adds the state index the pot starts in when loaded.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PotLevelContextItemModel : LevelContextItemModel
{
	public int startStateIndex;
}
