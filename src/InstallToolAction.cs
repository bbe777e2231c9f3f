/*
 * Places the held tool onto a target. If the tool has a GFieldItem, its position must first pass
 * the field controller check. After the target accepts, the tool is reparented, every occupied
 * hand gets the action, the tool's hand is freed and the field item is registered with the field
 * controller.
 */
using System;
using UnityEngine;
using Service;

public class InstallToolAction : ToolAction
{
    public InstallToolAction(Tool tool, AvailableAction action) :base(tool, action) {}

    public override bool Apply(ActionController targetActionController)
    {
        object[] args = null;

        GFieldItem gFieldItem = tool.GetComponent<GFieldItem>();
	    // A failed position check returns false without firing a failure event.
	    if(gFieldItem != null && GFieldService.instance.gFieldController.CheckPosition(gFieldItem) == false)
		    return false;

        if(targetActionController.ApplyAction(availableAction, args))
        {
			FireActionGameEvent(targetActionController, availableAction, true);
	        // The tool is parented under the target before its own state moves on.
	        _tool.cachedTransform.parent = targetActionController.cachedTransform;
	        foreach(Tool hand in Service.PlayerService.instance.playerHands)
	        if(hand != null)
		        hand.actionController.ApplyAction(availableAction, args);

	        // The hand is freed only after the target accepts.
	        PlayerService.instance.FreeHand_Unsafe(Convert.ToInt32(_tool.hand));

	        if(gFieldItem != null)
	        {
		        // Registered last, once the tool sits under the target.
		        GFieldService.instance.gFieldController.SetGFieldItem(gFieldItem, true);
	        }
            return true;
        }
        else
        {
			FireActionGameEvent(targetActionController, availableAction, false);
            return false;
        }
    }
}
