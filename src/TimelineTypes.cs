/*
 * Serializable timeline points tied to the diary and statistic windows closing.
 */
using System;

[Serializable]
public enum TimelineTypes { OnDiaryCloseAtStart, OnStatisticCloseAtFinish }
