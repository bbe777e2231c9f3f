/*
 * A click on a box while paused closes the shop first. If the box is not locked and updates are
 * allowed, it then records the first click and hands back the tool from the hand that holds this
 * box object.
 */
using Service;
using UnityEngine;

public class BoxActionController : ActionController
{
	public override void ClickHandler(int mBtnIndex)
	{
		if (!enabled) {
			return;
		}

		if (GameService.instance.mode == GameModes.Paused) {
			_CloseShop();
		}

		if (Locked || !isAllowedUpdate) {
			return;
		}
		GameService.instance.FirstClick();
		var player = PlayerService.instance;
		var index = player.FindHandIndexByBoxObject(this.gameObject);
		player.ReturnTool(index,false,false,false,Vector3.zero);
	}

    protected override void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None) {
			actionControllerType = ActionControllerTypes.Box;
		}
	}

	/// <summary>
	/// Only stores the shared data. The base handling is not called.
	/// </summary>
	protected override void OnResolveSharedData(SharedData sharedData)
	{
		this._sharedData = sharedData;
	}
}
