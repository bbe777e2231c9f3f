/*
 * Serializable bundle of normal quest settings plus a base quest index, quest limit, time interval
 * bounds and money prize scales.
 */
using System;

[Serializable]
public class QuestSettingsGroup
{
    public int baseQuestIndex;
    public int questLimit = 2;
    public float maxNormalTimeInterval = 30.0f;
    public MoneyPrizeScale[] moneyPrizeScales;
    public QuestSettings[] normalQuestSettings;
    public float minNormalTimeInterval;
}
