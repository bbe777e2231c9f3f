using UnityEngine;

/// <summary>
/// Default position of tip 
/// `baseTipsPositions` not defined because it calculated in `Awake` this subclass
/// </summary>
public class ToolTipsLayoutController : TipsLayoutController
{
    /// <summary>
    /// Fills defaults only when nothing was set in the inspector; a right-side tip is preferred,
    /// left is the fallback.
    /// </summary>
    void Awake()
    {
        if(baseTipsPositions.Length != 0)
        {
            return;
        }

        baseTipsPositions = new TipsPosition[]
        {
            new TipsPosition(
                new Vector3(152f, -14f, 0f), 
                new Vector3(-110f, 3f, -7f), 
                TipsSector.RightBottom),
            new TipsPosition(
                new Vector3(-152f, -14f, 0f), 
                new Vector3(110f, 3f, -7f), 
                TipsSector.LeftBottom)
        };

    }
}
