/*
 * Supplies one default placement, to the right of the target, when the inspector list is empty.
 */
using UnityEngine;

public class PanelQuestTipsLayoutController : TipsLayoutController
{
    void Awake()
    {
        if(baseTipsPositions.Length != 0)
        {
            return;
        }

        // With a single entry, the base layout returns it even when it does not fit the viewport.
        baseTipsPositions = new TipsPosition[]
        {
            new TipsPosition(
                new Vector3(200f, -20f, 0f), 
                new Vector3(-135f, 0f, -7f), 
                TipsSector.RightBottom) 
        };
    }
}
