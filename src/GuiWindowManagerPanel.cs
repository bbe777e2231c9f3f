/*
 * Shows and hides the window only by enabling or disabling targetPanel, leaving its GameObject
 * active. A window not initially shown starts with the panel disabled.
 */
using UnityEngine;

public class GuiWindowManagerPanel : GuiWindowManager
{
	public UIPanel targetPanel;

    protected override void _CustomShow()
    {
        targetPanel.enabled = true;
    }

    protected override void _CustomHide()
    {
        targetPanel.enabled = false;
    }

    protected override void _Init()
    {
        if (!isShown)
        {
            targetPanel.enabled = false;
        }
    }
}
