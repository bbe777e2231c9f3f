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

	/// <summary>
	/// Turns the stand at once and waits for the player: a left click on an allowed place keeps
	/// the turn, a right click or a game mode change takes it back.
	/// </summary>
	private void _Rotating()
	{
		_rotating = true;
		_baseRotation = potStand.rotate;
		_basePosition = potStand.cachedTransform.position;

		// The turned footprint may be moved onto the grid, so the position is kept as well.
		potStand.rotate = !_baseRotation;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;
	}

	private void _Apply()
	{
		_rotating = false;
		_baseRotation = potStand.rotate;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;
	}

	/// <summary>
	/// Puts the stand back as it stood before the turn.
	/// </summary>
	private void _Abort()
	{
		_rotating = false;

		Service.GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;

		potStand.rotate = _baseRotation;
		potStand.cachedTransform.position = _basePosition;
		potStand.gFieldItem.NormalizePosition();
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
