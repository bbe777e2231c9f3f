using UnityEngine;

public partial class PotStandRotationController : BaseBehaviour
{
	public MouseDispatcher inputDispatcher;
	public PotStand potStand;
	public Mousable mousable;
	public MouseFollowingController mouseFollowingController;

	private bool _baseRotation = false;
	private Vector3 _basePosition = Vector3.zero;
	private bool _rotating = false;

	private void _Handlers(bool addHandlers)
	{
		if (inputDispatcher == null)
			return;

		if (addHandlers)
		{
			inputDispatcher.onHover += HoverHandler;
			inputDispatcher.onClick += ClickHandler;
		}
		else
		{
			inputDispatcher.onHover -= HoverHandler;
			inputDispatcher.onClick -= ClickHandler;
		}
	}

	/// <summary>
	/// Any mode change cancels rotation in progress; this handler unsubscribes itself first so it
	/// fires only once.
	/// </summary>
	private void GameModeChangedHandler(Service.GameModes oldMode, Service.GameModes newMode)
	{
		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;

		_Abort();
	}

	private void HoverHandler(bool isOver)
	{
		if (Locked || !isAllowedUpdate)
			return;

		if(Service.GameService.instance.mode != Service.GameModes.RotateMode)
			return;

		if(isOver)
			Service.GameService.instance.cursorManager.SetCursor(CursorTypes.Rotate);
		else
			Service.GameService.instance.cursorManager.SetCursor(CursorTypes.Default);

	}

	/// <summary>
	/// While rotating, a right click aborts and a left click applies, but only if the stand's field
	/// position is allowed. When not rotating, a left click starts rotation.
	/// </summary>
	private void ClickHandler(int mBtnIndex)
	{
		if (Locked || !isAllowedUpdate)
			return;

		Service.GameService.instance.FirstClick();

		if (_rotating)
		{
			if (mBtnIndex == 1)
			{
				_Abort();
			}
			else if (mBtnIndex == 0)
			{
				if (potStand.gFieldItem.IsAllowedPosition())
					_Apply();
			}
		}
		else if (mBtnIndex == 0)
		{
			_Rotating();
		}
	}

	protected override void _Start()
	{
		base._Start();

		_Handlers(true);

		// The starting rotation is remembered so an abort can restore it.
		if (potStand != null)
			_baseRotation = potStand.rotate;
	}

	protected override void _OnDestroy()
	{
		_Handlers(false);

		base._OnDestroy();
	}
}
