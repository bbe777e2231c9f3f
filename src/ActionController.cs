/*
 * Connects a MouseDispatcher's click, press and hover events to the player's multiaction gesture
 * and task queue, and forwards action lifecycle calls to an optional StateManager. A left press
 * calls PreBeginMultiaction and records a world start point. While the gesture is active, hovering
 * over controllers adds their actions and queues tasks at their working places. A short release
 * ends the gesture, and every release resets it. When shared data exists,
 * sharedData.targetActionController is the controller that the gesture and tasks act for. Setup
 * runs through _Awake and _Start or through the three stage-init methods, which repeat similar
 * steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ActionController : EventDispatcher
{
	/// <summary>
	/// Offsets from this object's position where tasks are placed and gizmos are drawn; an empty
	/// array is replaced by one zero offset at start.
	/// </summary>
	public Vector3[] workingPlaces;

	/// <summary>
	/// Signature for listeners told of a change to the available actions, with wereAdded telling an
	/// addition from a removal.
	/// </summary>
	public delegate void AvailableActionsChangedHandler(AbstractAction action, bool wereAdded);
	
	private event AvailableActionsChangedHandler _onAvailableActionsChanged;
	public Transform iconNumberParent;
	public ActionControllerTypes actionControllerType = ActionControllerTypes.None;
	public float radius = 3.0f;
	public Color color = Color.blue;
	public StateManager stateManager;
	public MouseDispatcher mouseDispatcher;
	public List<AbstractAction> availableActions = new List<AbstractAction>();
	/// <summary>
	/// When true, this controller writes itself into sharedData.targetActionController, so input on
	/// any component sharing that data is routed to it.
	/// </summary>
	public bool updateTargetActionController = true;

	public ActionController _parentActionController;
	public ActionController _childActionController;

	protected TaskController _taskController;
	protected MultiactionController _multiactionController;
	protected bool _added = false;
	/// <summary>
	/// World-space point of the last left press, compared with the release point to tell a tap from
	/// a move.
	/// </summary>
	protected Vector3 _startPosition;
	protected float _delta = 10.0f;
	

	#region ACCESSORS
	public bool added
	{
		get 
		{ 
			return _added;
		}
		set 
		{
			_added = value;
		}
	}

	public TaskController taskController
	{
		get
		{
			return _taskController;
		}
	}
	
	/// <summary>
	/// Actions offered when this controller is hovered during a multiaction; the base returns the
	/// availableActions list itself.
	/// </summary>
	public virtual List<AbstractAction> availableActionsList
	{
		get 
		{ 
			return availableActions;
		}
	}

	/// <summary>
	/// The base version returns the same list as availableActionsList.
	/// </summary>
	public virtual List<AbstractAction> availableActionsListWithoutExt
	{
		get 
		{ 
			return availableActions;
		}
	}
	
	public virtual IState currentState
	{
		get
		{
			return stateManager.currentState;
		}
	}
	
	public ActionController parentActionController
	{
		get
		{
			return _parentActionController;
		}
		set
		{
			_parentActionController = value;
		}
	}
	
	public ActionController childActionController
	{
		get
		{
			return _childActionController;
		}
		set
		{
			_childActionController = value;
		}
	}

	/// <summary>
	/// Setting replaces every subscriber; += through this property reads the current delegate,
	/// combines it and writes it back.
	/// </summary>
	public AvailableActionsChangedHandler onAvailableActionsChanged
	{
		get
		{
			return _onAvailableActionsChanged;
		}
		set
		{
			_onAvailableActionsChanged = value;
		}
	}
	#endregion

	#region HANDLERS
	/// <summary>
	/// Once enabled, a click in Paused mode closes an open shop, and every enabled click calls
	/// FirstClick.
	/// </summary>
	public virtual void ClickHandler(int mBtnIndex)
	{
		// A right click in Play mode aborts the whole task queue, even when this component is
		// disabled, because the enabled check comes after it.
		if ((mBtnIndex == 1) && (Service.GameService.instance.mode == Service.GameModes.Play) )
		{
			_taskController.AbortTaskQueue();

			TutorialQuestRenderer tqr = Service.QuestsService.instance.tutorialQuestRenderer;
		}

		if (!enabled)
		{
			return;
		}

		if (Service.GameService.instance.mode == Service.GameModes.Paused)
		{	
			_CloseShop();
		}

		Service.GameService.instance.FirstClick();
	}
	
	/// <summary>
	/// Routes the press to the shared target controller when shared data exists, and otherwise to
	/// this one.
	/// </summary>
	public virtual void PressHandler(bool isPressed, int mBtnIndex)
	{
		ActionController targetActionController = this;
		
		if (sharedData != null)
		{
			targetActionController = sharedData.targetActionController;
		}
		
		PressHandler(isPressed, mBtnIndex, targetActionController);
	}
	
	public virtual void PressHandler(bool isPressed, int mBtnIndex, ActionController targetActionController)
	{
		if (!enabled)
		{
			return;
		}

		// Outside Play and BoughtPaused, any press closes the shop before isAllowedUpdate is
		// checked.
		if (Service.GameService.instance.mode != Service.GameModes.Play && Service.GameService.instance.mode != Service.GameModes.BoughtPaused)
		{
			_CloseShop();
			_IsAllowedGameMode();
		}
		
		if (!isAllowedUpdate)
		{
			return;
		}

		if (isPressed)
		{
			Service.GameService.instance.FirstClick();

			TutorialQuestRenderer tqr = Service.QuestsService.instance.tutorialQuestRenderer;

			// While a tutorial arrow locks actions, the press is dropped unless this object's
			// tutorial controller is the highlighted one (or is in the highlighted list for a
			// multi-arrow) and IsExecutedTutorial is false for the current tutorial; with no
			// shared data it is always dropped.
			if ((tqr != null) && tqr.isArrowShown && tqr.isLockedAction)
			{
				if ((sharedData == null) || ((!tqr.isNeedMultiarrow && (tqr.cachedTutoriaController != sharedData.tutorialController)) || (tqr.isNeedMultiarrow && !tqr.cachedTCList.Contains(sharedData.tutorialController)) || sharedData.tutorialController.IsExecutedTutorial(tqr.currentTutorial)))
				{
					return;
				}
			}

			if (mBtnIndex == 0)
			{
				if (parentActionController != null)
				{
					// The parent's array is assigned by reference, so both controllers then share
					// one set of working places.
					workingPlaces = parentActionController.workingPlaces;
				}

				// Starts the gesture for the target; hovers then add actions, and the release
				// decides whether the gesture completes.
				Service.ActionsService.instance.multiactionController.PreBeginMultiaction (targetActionController);
				
				_startPosition = Camera.mainCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
			}
		}
		else
		{
			Vector3 position = Camera.mainCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
			
			// Release counts as a tap only for the left button, with no drag and a move under
			// _delta world units (10 by default, measured in 2D). Only then does the multiaction
			// run. It is reset on every release either way. Without sharedData, no drag is
			// assumed.
			if ((sharedData == null || !sharedData.dragging) && (mBtnIndex == 0) && (Vector3.Distance(_startPosition.ToVector2(), position.ToVector2()) < _delta))
			{
				_multiactionController.EndMultiaction();
			}
			
			_multiactionController.Reset();
		}
		
	}
	
	/// <summary>
	/// Resolves the target the same way as PressHandler.
	/// </summary>
	public virtual void HoverHandler(bool isOver)
	{
		ActionController targetActionController = this;
		
		if (sharedData != null)
		{
			targetActionController = sharedData.targetActionController;
		}
		
		HoverHandler(isOver, targetActionController);
	}
	
	public virtual void HoverHandler(bool isOver, ActionController targetActionController)
	{
		if (!enabled)
		{
			return;
		}
		
		if (!isAllowedUpdate)
		{
			return;
		}
		
		// Work is added only when the pointer enters this object while a multiaction is active.
		if (isOver && _multiactionController.isMultiaction)
		{
			TutorialQuestRenderer tqr = Service.QuestsService.instance.tutorialQuestRenderer;

			// Applies the same tutorial lock as on press.
			if ((tqr != null) && tqr.isArrowShown && tqr.isLockedAction)
			{
				if ((sharedData == null) || ((!tqr.isNeedMultiarrow && (tqr.cachedTutoriaController != sharedData.tutorialController)) || (tqr.isNeedMultiarrow && !tqr.cachedTCList.Contains(sharedData.tutorialController)) || sharedData.tutorialController.IsExecutedTutorial(tqr.currentTutorial)))
				{
					return;
				}
			}

			// When any tool in the player's hands has this as its actionController, the hover adds
			// nothing.
			foreach (Tool hand in Service.PlayerService.instance.playerHands)
			{
				if ((hand != null) && (hand.actionController == this))
                {
                    return;
                }
            }
            
			// Tasks are queued only when the multiaction accepts the actions; they start from this
			// object's position but act for the resolved target, with checkAdded set.
			if (_multiactionController.AddActions(availableActionsList))
			{
				_AddTasks(cachedTransform.position, workingPlaces, targetActionController, true);
			}
		}
	}
	#endregion
	
	#region TOOLTIPS

	/// <summary>
	/// Null descriptors give None; otherwise the virtual _HelpTipsType decides, and the base
	/// version also returns None.
	/// </summary>
	public PlayerHelpTipsTypes HelpTipsType(Tool[] hands)
	{
		Service.ToolDescriptor[] toolDescriptors = Service.PlayerService.instance.GetToolDescriptors(hands);
		
		if (toolDescriptors == null)
		{
			return PlayerHelpTipsTypes.None;
		}
		
		return _HelpTipsType(toolDescriptors);
	}

	public bool HelpTipsType(Tool tool, out UIAtlas atlas, out string spriteName)
	{
		Service.ToolDescriptor toolDescriptor = Service.PlayerService.instance.GetToolDescriptor(tool);
		
		// The out values are cleared first, so they are defined when the method returns false.
		atlas = null;
		spriteName = null;
		
		if (toolDescriptor == null)
		{
			return false;
		}
		
		return _HelpTipsType(toolDescriptor, out atlas, out spriteName);
	}

	#endregion
	
	protected virtual PlayerHelpTipsTypes _HelpTipsType(Service.ToolDescriptor[] toolDescriptors)
	{
		return PlayerHelpTipsTypes.None;
	}
	
	protected virtual bool _HelpTipsType(Service.ToolDescriptor toolDescriptor, out UIAtlas atlas, out string spriteName)
	{
		atlas = null;
		spriteName = null;
		
		return false;
	}

	#region STATES
	/// <summary>
	/// Each state method forwards to stateManager; without one, ApplyAction and ExecuteAction
	/// return false and the others do nothing.
	/// </summary>
	public virtual bool ApplyAction(AvailableAction action, object[] args)
	{
		if (stateManager != null)
		{
			return stateManager.ApplyAction(action, args);
		}
		
		return false;
	}
	
	public virtual void BeforeApply(AvailableAction action, float duration)
	{
		if (stateManager != null)
		{
			stateManager.BeforeApply(action, duration);
		}
	}
	
	public virtual void BreakBeforeApply(AvailableAction action, float duration)
	{
		if (stateManager != null)
		{
			stateManager.BreakBeforeApply(action, duration);
		}
	}
	
	public virtual void AfterApply(AvailableAction action, float duration)
	{
		if (stateManager != null)
		{
			stateManager.AfterApply(action, duration);
		}
	}
	
	public virtual bool ExecuteAction(AvailableAction action)
	{
		if (stateManager != null)
		{
			return stateManager.ExecuteAction(action);
		}
		
		return false;
	}

	#endregion
	
	#region AVAILABLE ACTIONS
	/// <summary>
	/// The base ignores skipAddingActionToPlayer and state, appends a new action from the factory
	/// without checking for duplicates, and raises no change event.
	/// </summary>
	public virtual void AddAvailablePlayerAction(AvailableAction availableAction, bool skipAddingActionToPlayer, ConditionState state)
	{
		availableActions.Add(Service.ActionsService.instance.actionFactory.CreateAction(availableAction, null));
	}
	
	public virtual AbstractAction RemoveAvailablePlayerAction(AvailableAction availableAction, bool skipAddingActionToPlayer)
	{
		// Matches by uid; only the first match is removed, and null is returned when none matches.
		int index = availableActions.FindIndex(delegate(AbstractAction action) {
			if(action.availableAction.uid == availableAction.uid)
			{
				return true;
			}
			return false;
		});
		
		AbstractAction action2Remove = null;
		if(index != -1)
		{
			action2Remove = availableActions[index];
			availableActions.RemoveAt(index);
		}
		
		return action2Remove;
	}

	#endregion
		
	#region TASK CONTROL
	/// <summary>
	/// Queues tasks for this controller itself with checkAdded false, unlike the hover path.
	/// </summary>
	public virtual void AddTasks()
	{
		_AddTasks(cachedTransform.position, workingPlaces, this, false);
	}

	#endregion

	/// <summary>
	/// Does nothing when no listener is attached.
	/// </summary>
	protected void FireAvailableActionsChanged(AbstractAction action, bool wereAdded)
	{
		if (_onAvailableActionsChanged != null)
		{
			_onAvailableActionsChanged(action, wereAdded);
		}
	}

	protected void _AddTasks(Vector3 basePlace, Vector3[] targets, ActionController targetActionController, bool checkAdded)
	{
		_taskController.AddTasks(basePlace, targets, targetActionController, checkAdded);
	}

	protected void _CloseShop()
	{
		GuiShopManager shopManager = Service.GuiService.instance.guiManager.guiShopManager;
		
		if ((shopManager != null) && shopManager.isOpened)
		{
			shopManager.Close();
		}
	}
	
	protected virtual void InitStateManager()
	{
		if (stateManager != null)
		{
			stateManager.Activate();	
		}
	}

	#region LIFECYCLE
	protected override void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);
		
		if (updateTargetActionController)
		{
			sharedData.targetActionController = this;
		}
	}

	/// <summary>
	/// A type left at None becomes Base; subclasses can override this to pick their own type.
	/// </summary>
	protected virtual void _InitActionControllerType()
	{
		if (actionControllerType == ActionControllerTypes.None)
		{
			actionControllerType = ActionControllerTypes.Base;
		}
	}
	
	/// <summary>
	/// Subscribes the input handlers and finds the TaskController by a scene search, whereas
	/// LinkStageInit takes it from PlayerService.
	/// </summary>
	protected override void _Awake()
	{
		base._Awake();
		
		_InitActionControllerType();
		
		if (mouseDispatcher == null)
		{
			mouseDispatcher = gameObject.GetComponent<MouseDispatcher>();
		}
		
		if (mouseDispatcher != null)
		{
			mouseDispatcher.onClick += ClickHandler;
			mouseDispatcher.onPress += PressHandler;
			mouseDispatcher.onHover += HoverHandler;
		}

		_taskController = (TaskController)FindObjectOfType(typeof(TaskController));
	}

	protected override void _Start()
	{
		base._Start();

		if (iconNumberParent == null)
		{
			iconNumberParent = cachedTransform;
		}
				
		// An empty array becomes a single zero offset, so tasks and gizmos still have the object's
		// own position.
		if (workingPlaces.Length == 0)
		{
			workingPlaces = new Vector3[1];
			workingPlaces[0] = Vector3.zero;		
		}

		_multiactionController = Service.ActionsService.instance.multiactionController;

		if (sharedData != null)
		{
			if (updateTargetActionController)
			{
				sharedData.targetActionController = this;
			}
		}		
		
		// The coroutine is started by name, so renaming _InitStateManager breaks this call;
		// activation waits one frame, unlike in ComponentStageInit.
		StartCoroutine("_InitStateManager");
	}
	
	IEnumerator _InitStateManager()
	{
		yield return null;
		
		InitStateManager();
	}

	/// <summary>
	/// Removes the handlers added in _Awake or HandlersStageInit.
	/// </summary>
	protected override void _OnDestroy()
	{
		base._OnDestroy();
		
		if(mouseDispatcher != null)
		{
			mouseDispatcher.onClick -= ClickHandler;
			mouseDispatcher.onPress -= PressHandler;
			mouseDispatcher.onHover -= HoverHandler;
		}
	}

	#region STAGE INIT
	/// <summary>
	/// Stage init splits setup: LinkStageInit resolves references, HandlersStageInit subscribes
	/// input, and ComponentStageInit applies defaults and activates the state manager at once.
	/// </summary>
	public override void LinkStageInit()
	{
		base.LinkStageInit();
		
		if (mouseDispatcher == null)
		{
			mouseDispatcher = gameObject.GetComponent<MouseDispatcher>();
		}
		
		_taskController = Service.PlayerService.instance.taskController;
		_multiactionController = Service.ActionsService.instance.multiactionController;
	}
	
	public override void HandlersStageInit()
	{
		base.HandlersStageInit();
		
		if (mouseDispatcher != null)
		{
			mouseDispatcher.onClick += ClickHandler;
			mouseDispatcher.onPress += PressHandler;
			mouseDispatcher.onHover += HoverHandler;
		}
	}
	
	public override void ComponentStageInit()
	{
		base.ComponentStageInit();
		
		if (iconNumberParent == null)
		{
			iconNumberParent = cachedTransform;
		}
		
		if (workingPlaces.Length == 0)
		{
			workingPlaces = new Vector3[1];
			workingPlaces[0] = Vector3.zero;		
		}
		
		if (sharedData != null)
		{
			if (updateTargetActionController)
			{
				sharedData.targetActionController = this;
			}
		}	
		
		InitStateManager();
	}
	#endregion
	#endregion
	
	#region EDITOR GIZMOS

	/// <summary>
	/// Draws a sphere of the set radius and color at each working place, offset from this object.
	/// </summary>
	void OnDrawGizmos() 
	{
		if (workingPlaces == null || workingPlaces.Length <= 0)
		{
			return;
		}
		
		Gizmos.color = color;
		
		foreach (Vector3 place in workingPlaces)
		{
			Gizmos.DrawSphere(cachedTransform.position + place, radius);
		}
	}

    #endregion
}
