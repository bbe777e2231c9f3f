/*
 * Serializable quest record; bestTime starts at float.MaxValue, so any recorded time beats it.
 */
using UnityEngine;
using System;

[Serializable]
public class BaseQuestStatistic {
	public int stars = 0;
	public float bestTime = float.MaxValue;

    public BaseQuestStatistic() {}
}
