/*
 * Serializable plant needs or activities, with Grow as the zero default.
 */
using System;

[Serializable]
public enum PlantStateTypes
{
    Grow,
    NeedWater,
    GatherFruit,
    Weed,
    NeedSoil
}
