/*
 * Stands in for another action controller. State, pause flag, action lists, lock status, apply
 * steps, animations and player-action registration all come from baseActionController. The proxy
 * itself is still the target reported for press and hover and the controller that tasks are queued
 * against. Tasks start from the proxy's position but use the base controller's working places. It
 * creates no state manager of its own, so baseActionController must be assigned before any
 * forwarded member is used.
 */
using Service;
using UnityEngine;
using System.Collections.Generic;

public class ProxyActionController : ActionController
{
	public ActionController baseActionController;

	/// <summary>
	/// Reads the base's state manager directly rather than its currentState property. Any override
	/// of that property on the base is therefore bypassed.
	/// </summary>
	public override IState currentState {
		get {
			return baseActionController.stateManager.currentState;
		}
	}

	public override bool wasPaused {
		get { return baseActionController.wasPaused; }
	}

	public override List<AbstractAction> availableActionsList {
		get { return baseActionController.availableActionsList; }
	}

	public override List<AbstractAction> availableActionsListWithoutExt {
		get { return baseActionController.availableActionsListWithoutExt; }
	}

	/// <summary>
	/// The setter ignores writes, so the lock can only change on the base controller.
	/// </summary>
	public override bool Locked {
		get { return baseActionController.Locked; }
		set {}
	}

	/// <summary>
	/// Passes this as the controller so queued tasks call back into the proxy, which then forwards
	/// to the base.
	/// </summary>
	public override void AddTasks()
	{
		_AddTasks(cachedTransform.position, baseActionController.workingPlaces, this, false);
	}

	public override void AfterApply(AvailableAction action, float duration)
	{
		baseActionController.AfterApply(action, duration);
	}

	public override bool ApplyAction(AvailableAction action, object[] args)
	{
		return baseActionController.ApplyAction(action, args);
	}

	public override void BeforeApply(AvailableAction action, float duration)
	{
		baseActionController.BeforeApply(action, duration);
	}

	public override void BreakBeforeApply(AvailableAction action, float duration)
	{
		baseActionController.BreakBeforeApply(action, duration);
	}

	public override bool ExecuteAction(AvailableAction action)
	{
		return baseActionController.ExecuteAction(action);
	}

	public override bool HasAnimation(string name)
	{
		return baseActionController.HasAnimation(name);
	}

	public override void PauseAnimation()
	{
		baseActionController.PauseAnimation();
	}

	public override void PlayAnimation()
	{
		baseActionController.PlayAnimation();
	}

	public override void PlayAnimation(int angle, bool loop, float speed)
	{
		baseActionController.PlayAnimation(angle, loop, speed);
	}

	public override float PlayAnimation(string name, bool loop, float speed)
	{
		return baseActionController.PlayAnimation(name, loop, speed);
	}

	public override float PlayAnimation(string name, string previousName, bool loop, float speed, float duration, int repeat, bool forcePlay)
	{
		return baseActionController.PlayAnimation(name, previousName, loop, speed, duration, repeat, forcePlay);
	}

	public override float PlayAnimation(string name, string previousName, bool loop, float duration, int repeat)
	{
		return baseActionController.PlayAnimation(name, previousName, loop, duration, repeat);
	}

	public override void StopAnimation()
	{
		baseActionController.StopAnimation();
	}

	public override void UnpauseAnimation()
	{
		baseActionController.UnpauseAnimation();
	}

	public override void AddAvailablePlayerAction(AvailableAction action, bool skipAddingActionToPlayer, ConditionState state)
	{
		baseActionController.AddAvailablePlayerAction(action, skipAddingActionToPlayer, state);
	}

	public override AbstractAction RemoveAvailablePlayerAction(AvailableAction action, bool skipAddingActionToPlayer)
	{
		return baseActionController.RemoveAvailablePlayerAction(action, skipAddingActionToPlayer);
	}

	#region initialization
	protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None) {
			actionControllerType = ActionControllerTypes.Proxy;
		}
	}

	/// <summary>
	/// Any target the caller passes is replaced with the proxy before the base handling runs. The
	/// same applies to hover below.
	/// </summary>
	public override void PressHandler(bool isPressed, int mBtnIndex, ActionController targetActionController)
	{
		targetActionController = this;
		base.PressHandler(isPressed, mBtnIndex, targetActionController);
	}

	public override void HoverHandler(bool isOver, ActionController targetActionController)
	{
		targetActionController = this;
		base.HoverHandler(isOver, targetActionController);
	}

	/// <summary>
	/// Left empty so no state manager is built here. The state is read from the base controller.
	/// </summary>
	protected override void InitStateManager()
	{
	}
	#endregion

	#region stages
	public override void ComponentStageInit()
	{
		base.ComponentStageInit();
	}
	#endregion
}
