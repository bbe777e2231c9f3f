/*
 * Handles clicks on empty ground. The touch point becomes the first working place before the base
 * controller sees the click. A primary click (index 0 or -1) queues tasks towards that point. A
 * secondary click during play aborts the player's task queue, unless a tutorial arrow locks
 * actions onto another target. Press and hover only check enabled.
 */
using Service;
using UnityEngine;

public class BackgroundActionController : ActionController
{
	public override void ClickHandler(int mBtnIndex)
	{
		if (!enabled) {
			return;
		}

		// The array is grown only when empty. A longer array keeps its other entries, and only
		// slot 0 is overwritten with the new point.
		if (workingPlaces.Length == 0) {
			workingPlaces = new Vector3[1];
		}
		workingPlaces[0] = Camera.mainCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
		base.ClickHandler(mBtnIndex);

		if (Locked || !isAllowedUpdate) {
			return;
		}
		var _tutorialQuest = Service.QuestsService.instance.tutorialQuestRenderer;
		if ((mBtnIndex == 1) && GameService.instance.mode == GameModes.Play) {
			if (_tutorialQuest != null) {
				if (_tutorialQuest.isArrowShown && _tutorialQuest.isLockedAction) {
					// Returning here blocks the abort below when there is no shared data, when
					// this controller is not the tutorial's target (single or multi-arrow), or
					// when that target already ran the current tutorial step.
					if ((sharedData == null) || (!_tutorialQuest.isNeedMultiarrow && (_tutorialQuest.cachedTutoriaController != sharedData.tutorialController)) ||
					    (_tutorialQuest.isNeedMultiarrow && !_tutorialQuest.cachedTCList.Contains(sharedData.tutorialController)) || sharedData.tutorialController.IsExecutedTutorial(_tutorialQuest.currentTutorial))
					{
						return;
					}
				}
			}
		}
		if ((mBtnIndex == 0) || (mBtnIndex == -1)) {
			_AddTasks(cachedTransform.position, this.workingPlaces, this, true);
		} else if (mBtnIndex == 1 && GameService.instance.mode == GameModes.Play) {
			_taskController.AbortTaskQueue ();
		}
	}

	public override void PressHandler(bool isPressed, int mBtnIndex)
	{
		if (!enabled) {
			return;
		}
	}

	public override void HoverHandler(bool isOver)
	{
		if (!enabled) {
			return;
		}
	}

	#region initialization

    protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None) {
			actionControllerType = ActionControllerTypes.Background;
		}
	}
	#endregion
}
