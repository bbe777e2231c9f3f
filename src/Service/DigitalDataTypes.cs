/*
 * Serializable keys for numbers tracked per level, roof, profile, statistic or quest, each
 * prefixed by its scope, after None.
 */
using System;

namespace Service
{
    [Serializable]
    public enum DigitalDataTypes
    {
        None,
        Level_Money,
        Level_AllMoney,
        Level_AllCrystals,
        Level_Stars,
        Roof_Money,
        Roof_AllMoney,
        Roof_Stars,
        Profile_Crystals,
        Profile_AllCrystals,
        Profile_MoneyBox,
        Profile_Stars,
        Statistic_PlantsCount,
        Quest_Stars,
    }
}
