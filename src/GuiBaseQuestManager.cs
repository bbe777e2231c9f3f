/*
 * Registers itself with the GUI manager on init, and overrides show and hide with empty bodies, so
 * those steps do nothing here.
 */
using Service;

using UnityEngine;


public class GuiBaseQuestManager : GuiWindowManager {

    public GuiBaseQuestManager() : base() {
	}
    
    protected override void _CustomShow() {

    }

    protected override void _CustomHide() {

    }

    protected override void _Init() {
		GuiService.instance.guiManager.guiBaseQuestManager = this;
    }
}
