/*
 * Serializable layout for one stand orientation: animation names, slot positions, and the slider's
 * placement and size.
 */
using System;
using UnityEngine;

[System.Serializable]
public class PotStandRotateDescriptor
{
    public string normalAnimation;

    public string brokenAnimation;

    public Vector3[] potPositions;

    public Vector3 sliderPosition;

    public Vector2 sliderSize;
}
