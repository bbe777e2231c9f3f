/*
 * Supplies four corner placements for a box quest tip, but only when the inspector left the list
 * empty.
 */
using UnityEngine;

public class BoxQuestTipsLayoutController : TipsLayoutController
{
    void Awake()
    {
        // A list filled in the inspector takes priority, and the defaults below are written only
        // when it is empty.
        if (baseTipsPositions.Length != 0)
        {
            return;
        }

        // The base layout tries these in order, so TopRight is preferred. In every entry the arrow
        // offset has the opposite sign to the tip offset on both x and y.
        baseTipsPositions = new TipsPosition[]
        {
            new TipsPosition(
                new Vector3(-115f, 145f, 0f), 
                new Vector3(95f, -94f, -7f), 
                TipsSector.TopRight),
            new TipsPosition(
                new Vector3(115f, 145f, 0f), 
                new Vector3(-95f, -94f, -7f), 
                TipsSector.TopLeft),
            new TipsPosition(
                new Vector3(-115f, -145f, 0f), 
                new Vector3(95f, 94f, -7f), 
                TipsSector.BottomRight),
            new TipsPosition(
                new Vector3(115f, -145f, 0f), 
                new Vector3(-95f, 94f, -7f), 
                TipsSector.BottomLeft)
        };
    }
}
