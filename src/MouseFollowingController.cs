using UnityEngine;
using Service;

/// <summary>
/// Keeps a bought item under the pointer until the player puts it down. A left click on an allowed
/// place drops it and moves the shop transaction on; a right click takes the purchase back.
/// </summary>
public class MouseFollowingController : MovementController
{
	/// <summary>
	/// Set by a buy tutorial when the item is over the place its arrow points at; while a locked
	/// tutorial arrow is shown, only such a place takes the item.
	/// </summary>
	public static bool allowedTutorialTargetPlace = false;

	public MouseDispatcher inputDispatcher;
	/// <summary>
	/// Items standing in the scene do not follow the mouse; the shop clears this on the items it
	/// spawns.
	/// </summary>
	public bool turnedOffOnStart = true;
	[HideInInspector]
	public ShopTransaction transaction;

	private GFieldItem _gFieldItem;

	private void _Handlers(bool addHandlers)
	{
		if (inputDispatcher == null)
			return;

		if (addHandlers)
		{
			inputDispatcher.onClick += ClickHandler;
		}
		else
		{
			inputDispatcher.onClick -= ClickHandler;
		}
	}

	private void ClickHandler(int mBtnIndex)
	{
		if (!enabled || !isAllowedUpdate)
			return;

		if (mBtnIndex == 0)
		{
			_Put();
		}
		else if (mBtnIndex == 1 && transaction != null)
		{
			transaction.Rollback();
		}
	}

	/// <summary>
	/// Listeners hear of the step first, so a buy tutorial can mark its place before the check.
	/// </summary>
	private void _Put()
	{
		if (transaction != null)
		{
			ShopService.instance.FireSetupTransactionNextStep(transaction, this);
		}

		TutorialQuestRenderer tqr = QuestsService.instance.tutorialQuestRenderer;
		if (tqr != null && tqr.isArrowShown && tqr.isLockedAction && !allowedTutorialTargetPlace)
			return;
		if (_gFieldItem != null && (_gFieldItem.outOfGField || !_gFieldItem.IsAllowedPosition()))
			return;

		allowedTutorialTargetPlace = false;
		enabled = false;

		// The next item of the group is spawned where this one was put; after the last one the
		// transaction is closed.
		if (transaction != null && transaction.NextStep(cachedTransform.position))
		{
			transaction.Close();
		}
	}

	protected override void _Update()
	{
		base._Update();

		if (sharedData != null)
		{
			sharedData.buying = true;
		}
		FireTargetChanged(Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition), "MouseFollowingController.Following");
	}

	private void OnDisable()
	{
		if (sharedData != null)
		{
			sharedData.buying = false;
		}
	}

	protected override void _Awake()
	{
		base._Awake();

		if (inputDispatcher == null)
			inputDispatcher = GetComponent<MouseDispatcher>();
		_gFieldItem = GetComponent<GFieldItem>();
	}

	protected override void _Start()
	{
		base._Start();

		_Handlers(true);
		if (turnedOffOnStart)
			enabled = false;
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
		_gFieldItem = GetComponent<GFieldItem>();
	}

	public override void HandlersStageInit()
	{
		base.HandlersStageInit();

		_Handlers(true);
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

		if (turnedOffOnStart)
			enabled = false;
	}
}
