/*
 * Action controller for a tool object. It finds the Tool on its GameObject and filters presses by
 * pause, lock, hand and tutorial state before the base handles them. It also reports added or
 * removed actions to the player unless told to skip.
 */
using UnityEngine;

public class ToolActionController : ActionController
{
	protected Tool _tool;

	public Tool tool
	{
		get
		{
			return _tool;
		}
	}

	public override void PressHandler(bool isPressed, int mBtnIndex)
	{
		if (!enabled)
			return;
		// A press while paused closes the shop first and then goes on to the checks below.
		if (Service.GameService.instance.mode == Service.GameModes.Paused)
		{
			_CloseShop();

			_IsAllowedGameMode();
		}
		if (Locked || !isAllowedUpdate)
		{
			return;
		}
		Service.GameService.instance.FirstClick();

		var pService = Service.PlayerService.instance;
		
		// Nothing happens when the tool already sits in its hand slot.
		if (pService.playerHands[(int) _tool.hand] == _tool)
		{
			return;
		}
		
		var tutorialManager = Service.QuestsService.instance.tutorialQuestRenderer;
		if (tutorialManager != null && tutorialManager.isArrowShown && tutorialManager.isLockedAction)
		{
			// While a locking tutorial arrow shows, the press passes only if this object's
			// tutorial controller is the arrowed one, or is in the list when several arrows show,
			// and has not yet run the current tutorial.
			if (sharedData == null || ((!tutorialManager.isNeedMultiarrow && tutorialManager.cachedTutoriaController != sharedData.tutorialController) || (tutorialManager.isNeedMultiarrow && !tutorialManager.cachedTCList.Contains(sharedData.tutorialController)) || sharedData.tutorialController.IsExecutedTutorial(tutorialManager.currentTutorial)))
				return;
		}
		
		base.PressHandler(isPressed, mBtnIndex);
	}

	public override void AddAvailablePlayerAction(AvailableAction availableAction, bool skipAddingActionToPlayer , ConditionState state)
	{
		// Does not call the base method. The action is created for _tool, and its condition state
		// is recorded only once.
		AbstractAction action = Service.ActionsService.instance.actionFactory.CreateAction(availableAction, _tool);
		if (!_tool.states.Contains(state))
			_tool.states.Add(state);
		
		availableActions.Add(action);
		
		if (!skipAddingActionToPlayer)
			FireAvailableActionsChanged(action, true);
	}

	public override AbstractAction RemoveAvailablePlayerAction(AvailableAction availableAction, bool skipAddingActionToPlayer)
	{
		AbstractAction action = base.RemoveAvailablePlayerAction(availableAction, skipAddingActionToPlayer);
		
		if (!skipAddingActionToPlayer)
			FireAvailableActionsChanged(action, false);
		
		return action;
	}

	protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None)
			actionControllerType = ActionControllerTypes.Tool;
	}

	protected override void _Awake()
	{
		base._Awake();
		// Also fetched in LinkStageInit, so whichever init path runs sets it.
		_tool = gameObject.GetComponent<Tool>();
	}

	public override void LinkStageInit ()
	{
		base.LinkStageInit ();

		_tool = gameObject.GetComponent<Tool>();
	}
}
