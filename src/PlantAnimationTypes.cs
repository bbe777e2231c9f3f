/*
 * Serializable plant animation stages, from seed growth through blooming and ripe fruit to drying
 * and Dead.
 */
using System;

[Serializable]
public enum PlantAnimationTypes
{
    None,
    GrowSeed,
    GrowSmall,
    GrowMedium,
    GrowLarge,
    Bloom,
    RipeFruit,
    RipeFruitReady,
    GatheredFruits,
    BloomLarge,
    RipeFruitLarge,
    Weed,
    DryingYellowLarge,
    DryingYellowRipe,
    DryingBrown,
    Dead
}
