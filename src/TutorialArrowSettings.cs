/*
 * Serializable settings holding an arrow animation flag exposed through a property, an appear time
 * of 0.2 by default and a tail flag that is on by default.
 */
using System;

using UnityEngine;

[Serializable]
public class TutorialArrowSettings 
{
    public bool _arrowAnimation = false;
    public bool arrowAnimation
    {
        get
        {
            return _arrowAnimation;
        }
        set
        {
            _arrowAnimation = value;
        }
    }
    public float arrowAppearTime = 0.2f;
    public bool arrowTail = true;
}
