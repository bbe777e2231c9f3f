using UnityEngine;
using Service;

/// <summary>
/// Drags its object with the mouse: a left press on the object followed by a drag starts it, each
/// frame of the drag sends the object to the pointer, and the release ends it.
/// </summary>
public class DraggingController : MovementController
{
	/// <summary>
	/// Set while a drag-and-drop quest listens; only then are drags reported to GameService.
	/// </summary>
	public static bool draggingQuest = false;
	/// <summary>
	/// Set by tutorials and quest prizes; no drag starts while it is on.
	/// </summary>
	public static bool lockDragging = false;

	public MouseDispatcher inputDispatcher;

	public delegate void CompleteArriveHandler();
	protected event CompleteArriveHandler _onCompleteArrive;
	public CompleteArriveHandler onCompleteArrive
	{
		get { return _onCompleteArrive; }
		set { _onCompleteArrive = value; }
	}

	private bool _pressed;
	private bool _dragging;

	private void _Handlers(bool addHandlers)
	{
		if (inputDispatcher == null)
			return;

		if (addHandlers)
		{
			inputDispatcher.onPress += PressHandler;
			inputDispatcher.onDrag += DragHandler;
		}
		else
		{
			inputDispatcher.onPress -= PressHandler;
			inputDispatcher.onDrag -= DragHandler;
		}
	}

	/// <summary>
	/// Only the left button drags. The release only marks the end; the drag itself ends in the next
	/// update, so release handlers of the same frame still see the object as dragged.
	/// </summary>
	private void PressHandler(bool isDown, int mBtnIndex)
	{
		if (mBtnIndex != 0)
			return;

		_pressed = isDown;
	}

	private void DragHandler(Vector2 delta)
	{
		if (!_pressed || _dragging)
			return;
		if (lockDragging || Locked || !isAllowedUpdate)
			return;

		_dragging = true;
		if (sharedData != null)
		{
			sharedData.dragging = true;
		}
		_FireDnDChange(true);
	}

	private void _StopDragging()
	{
		_dragging = false;
		if (sharedData != null)
		{
			sharedData.dragging = false;
		}
		_FireDnDChange(false);
		_DispatchEvent(_onCompleteArrive, null, "DraggingController.OnCompleteArrive");
	}

	private void _FireDnDChange(bool isDragging)
	{
		if (!draggingQuest || GameService.instance.onDnDChange == null)
			return;

		GameService.instance.onDnDChange(isDragging, sharedData != null ? sharedData.tutorialController : null);
	}

	protected override void _Update()
	{
		base._Update();

		if (!_dragging)
			return;

		if (!_pressed)
		{
			_StopDragging();
			return;
		}
		FireTargetChanged(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition), "DraggingController.Dragging");
	}

	protected override void _Awake()
	{
		base._Awake();

		if (inputDispatcher == null)
			inputDispatcher = GetComponent<MouseDispatcher>();
	}

	protected override void _Start()
	{
		base._Start();

		_Handlers(true);
	}

	protected override void _OnDestroy()
	{
		_Handlers(false);

		base._OnDestroy();
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();

		if (inputDispatcher == null)
			inputDispatcher = GetComponent<MouseDispatcher>();
	}

	public override void HandlersStageInit()
	{
		base.HandlersStageInit();

		_Handlers(true);
	}
}
