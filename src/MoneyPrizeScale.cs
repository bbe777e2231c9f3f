/*
 * Pairs a fruit type with a prize multiplier, which defaults to 1.
 */
using UnityEngine;
using System;

[Serializable]
public class MoneyPrizeScale
{
    public Service.FruitTypes   fruit = Service.FruitTypes.None;
    public float                scale = 1f;
}
