/*
 * Applies UIAnchor positioning to this object while keeping each child's world height. With
 * onlyOnStart, Update runs the correction once and again after a screen size change; otherwise it
 * runs every frame.
 */
using System.Collections.Generic;
using UnityEngine;

class MyUIAnchor : UIAnchor
{
    public bool onlyOnStart = true;
    public bool corrected = false;

    float screenWidth;
    float screenHeight;

    protected override void Update()
    {
        if (onlyOnStart && corrected && screenWidth == Screen.width && screenHeight == Screen.height)
        {
            return;
        }
        Correct();
    }

    /// <summary>
    /// Children are zeroed while the base anchor runs, then put back at their old local positions
    /// and moved along their own up axis by the change in world y. Unrotated children therefore end
    /// at their previous height.
    /// </summary>
    void Correct()
    {
        corrected = true;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        List<Vector3> positions = new List<Vector3>();
        List<float> ypositions = new List<float>();

        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            var c = transform.GetChild(i);
            positions.Add(c.localPosition);
            ypositions.Add(c.position.y);
            c.localPosition = new Vector3(0, 0, 0);
        }
        base.Update();
        for (int i = 0; i < transform.GetChildCount(); i++)
        {
            var c = transform.GetChild(i);
            c.localPosition = positions[i];
            c.Translate(0, ypositions[i] - c.position.y, 0);
        }
    }
}
