/*
 * Watches the game mode every frame and, when play switches into or out of the shop, sends the
 * movement target to the shop or roof camera. On arrival outside the shop it turns the move camera
 * off.
 */
using UnityEngine;
using Service;

public class CameraMovementController : MovementController
{
	private GameModes prevMode = GameService.instance.mode;

    protected override void Update()
    {
        base.Update();

		if (prevMode != GameService.instance.mode)	{
			Camera follow = null;

			if (prevMode == GameModes.Shop)	{
				follow = CameraService.instance.getCamera("CameraRoof");
			}	else if (GameService.instance.mode == GameModes.Shop)	{
				follow = CameraService.instance.getCamera("CameraShop");
			}

			// This is updated before the lock checks, so a switch made while locked or not allowed
			// to update is dropped, not replayed later.
			prevMode = GameService.instance.mode;

			if (Locked || !isAllowedUpdate)
			{
				return;
			}
			if (follow == null)
			{
				return;
			}
			FireTargetChanged(follow.transform.position, "CameraMovementController.GameModeSwitched");
		}
    }

	public override void OnArrived ()
	{
		if (GameService.instance.mode != GameModes.Shop) {
			CameraService.STurnCamera("CameraMove", false);
		}
	}
}
