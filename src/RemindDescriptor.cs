/*
 * Serializable settings for a reminder: its sound, timing, repeat count, scale and colour.
 */
using System;
using UnityEngine;

[Serializable]
public class RemindDescriptor
{
	public SoundTypes soundType;
	public float intervalInSeconds = 10.0f;
	public float durationInSeconds = 0.5f;
	public float scaleFactor = 1.1f;
	public int repeatTimes = 1;
	public Color color = Color.red;
}
