/*
 * Holds the sprite names for a roof's locked and unlocked states.
 */
using UnityEngine;

[System.Serializable]
public class RoofStatusSpriteDescriptor
{
	public string lockedSpriteName = "bigZamok";
	public string unlockedSpriteName = "fnishedLevel";
}
