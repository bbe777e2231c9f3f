/*
 * Shows and hides the target window by toggling its hierarchy and switching its scale between one
 * and a near-zero vector. Any UIPanel is left untouched.
 */
using UnityEngine;

public class GuiWindowManagerGOActive : GuiWindowManager
{
    protected override void _CustomShow()
    {
        targetWindow.gameObject.SetActiveRecursively( true );
        targetWindow.gameObject.transform.localScale = Vector3.one;
    }
    
    protected override void _CustomHide()
    {
        targetWindow.gameObject.transform.localScale = __vectorAlmostZero;
        targetWindow.gameObject.SetActiveRecursively( false );
    }
}
