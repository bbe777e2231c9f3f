/*
 * Models player actions on game objects. AvailableAction is the serialisable description of an
 * action (type, tool, required tool, duration), with a per-instance id and equality that treats
 * the Any tool as a wildcard. AbstractAction wraps one and forwards its before, break and after
 * phases to a target ActionController. ToolAction adds a tool, applies the action to the target
 * and then to each tool in the player's hands, and reports the outcome as a game event.
 * TakeToolAction and PutToolAction move the tool between the scene and the player's hands through
 * PlayerService before they report.
 */
using UnityEngine;
using System;


[Serializable]
public class AvailableAction
{
	#region EDITOR_FIELDS
	public Service.ActionTypes		_actionType;
	public Service.ToolTypes		_toolType;
	/// <summary>
	/// With None, PrepareRequiredTool has nothing to fetch and succeeds.
	/// </summary>
	public Service.ToolTypes		_requiredTool	= Service.ToolTypes.None;
	/// <summary>
	/// When false, a required tool is never fetched, and PrepareRequiredTool fails.
	/// </summary>
	public bool						_isAutoTool 	= true;
	
	public float					duration;
	
	#endregion
	
	#region FIELDS
	/// <summary>
	/// Each constructor chains to the default one, which draws a new id from the static counter, so
	/// even copies made with the copy constructor get their own id.
	/// </summary>
	private uint					_uid;
	private static uint				__uid			= 0;	
	#endregion
	
	#region PROPERTIES
	
	public Service.ActionTypes actionType
	{
		get 
		{
			return _actionType;
		}
	}
	
	public Service.ToolTypes toolType
	{
		get
		{
			return _toolType;
		}
	}
	
	public uint uid 
	{
		get 
		{
			return _uid;
		}
	}
	#endregion
	
	#region C_TORS
	
	public AvailableAction()
	{
		_uid			= __uid++;
		_toolType		= Service.ToolTypes.None;
		_requiredTool	= Service.ToolTypes.None;
	}
	
	public AvailableAction(Service.ActionTypes actionType, Service.ToolTypes toolType, Service.ToolTypes requiredTool) : this()
	{
		_actionType					= actionType;
		_toolType					= toolType;
		_requiredTool				= requiredTool;
	}
	
	/// <summary>
	/// Copies the action type, both tools, the duration and the auto-tool flag, but not the id.
	/// </summary>
	public AvailableAction(AvailableAction action) : this(action.actionType, action.toolType, action._requiredTool)
	{
		duration					= action.duration;
		_isAutoTool					= action._isAutoTool;
	}
	
	#endregion
	
	#region METHODS
	
	public override bool Equals(object obj)
	{
		return SoftEquals(obj);
	}

	public override int GetHashCode()
	{
		// Example: an action type value of 3 and a tool type value of 1 give 3 + 2 × 1 = 5.
		return 1 * Convert.ToInt32(actionType) +
			   2 * Convert.ToInt32(_toolType);
	}
	
	public bool SoftEquals(object obj)
	{
		if (obj == null)
			return false;
		if (obj == this)
			return true;
		if (!obj.GetType().Equals(GetType()))
			return false;
		
		AvailableAction	aa =	(AvailableAction)obj;
		
		// Any on either side matches every tool, so an action with tool Any soft-equals any action
		// of the same type, for example one with tool None.
		return (actionType == aa.actionType) && ((toolType == aa.toolType) || (toolType == Service.ToolTypes.Any) || (aa.toolType == Service.ToolTypes.Any ));
	}
	
	public bool StrictEquals(object obj)
	{
		if (obj == null)
			return false;
		if (obj == this)
			return true;
		if (!obj.GetType().Equals(GetType()))
			return false;
		
		AvailableAction	aa =	(AvailableAction)obj;
		
		// Matching tools also need the same id, so two separately built actions with equal fields
		// are not strictly equal; Any on either side still matches without the id check.
		return ((actionType == aa.actionType) && (((toolType == aa.toolType) && (uid == aa.uid)) || (toolType == Service.ToolTypes.Any) || (aa.toolType == Service.ToolTypes.Any )));
	}
	
	#endregion
}


/// <summary>
/// Base class for executable actions. Apply fails and CheckConstraints passes unless a subclass
/// overrides them, and the phase methods pass the wrapped AvailableAction to the target controller.
/// </summary>
public abstract class AbstractAction
{
	#region FIELDS
	
	private	AvailableAction		_availableAction;
	private	bool				_isMultiaction = false;
	
	#endregion
	
	#region PROPERTIES	

	public bool isMultiaction
	{ 
		get { return _isMultiaction; } 
		set { _isMultiaction = value; } 
	}
	
	public AvailableAction availableAction
	{
		get 
		{
			return _availableAction;
		}
	}
	
	public Service.ActionTypes actionType
	{
		get 
		{
			return _availableAction.actionType;
		}
	}
	
	public Service.ToolTypes toolType
	{
		get
		{
			return _availableAction.toolType;
		}
	}
	
	public virtual bool Locked
	{
		get 
		{
			return false;
		}
		
		set 
		{
		}
	}
	#endregion
	
	#region C_TOR
	
	public AbstractAction (AvailableAction action) 
	{
		_availableAction	= action;
	}
	
	#endregion
	
	#region METHODS
	
	public virtual bool Apply(ActionController targetActionController)
	{			
		return false;
	}
	
	public virtual bool CheckConstraints(ActionController targetActionController)
	{
		return true;
	}
	
	public virtual void BeforeApply(ActionController targetActionController, float duration)
	{
		targetActionController.BeforeApply(availableAction, duration);
	}
	
	public virtual void BreakBeforeApply(ActionController targetActionController, float duration)
	{
		targetActionController.BreakBeforeApply(availableAction, duration);
	}
	
	public virtual void AfterApply(ActionController targetActionController, float duration)
	{
		targetActionController.AfterApply(availableAction, duration);
	}
	
	public override bool Equals (object obj)
	{
		if (obj == null)
			return false;
		if (obj == this)
			return true;
		if (!obj.GetType().Equals(GetType()))
			return false;
		
		AbstractAction aa =	(AbstractAction)obj;
		// Needs the same runtime type and soft equality of the wrapped descriptions, so Any tools
		// act as wildcards here too.
		return availableAction.Equals(aa.availableAction);
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	
	protected void FireActionGameEvent(ActionController targetActionController, AvailableAction action, bool isSuccessful)
	{
		FireActionGameEvent(targetActionController, new GameEvent(GameEventCategories.Action, action, isSuccessful));
	}
	
	protected virtual void FireActionGameEvent(ActionController targetActionController, GameEvent gameEvent)
	{
		// The event is addressed to the parent controller when there is one, and otherwise to the
		// target itself.
		if  (targetActionController.parentActionController == null)
		{
			gameEvent.targetActionController	 			= targetActionController;
		}
		else
		{
			gameEvent.targetActionController 				= targetActionController.parentActionController;
		}
		
		gameEvent.isMultiaction								= this._isMultiaction;			
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(gameEvent);
	}
	
	
	#endregion
}

public class ToolAction : AbstractAction
{
	#region FIELDS
	
	protected Tool			_tool		=	null;
	
	#endregion
	
	#region PROPERTIES
	
	/// <summary>
	/// Without a tool the action reads as unlocked, and setting the flag has no effect.
	/// </summary>
	public override bool Locked
	{
		get 
		{
			return _tool != null ? _tool.Locked : false;
		}
		
		set 
		{
			if (_tool != null)
				_tool.Locked = value;
		}
	}
	
	public Tool tool
	{
		get 
		{
			return _tool;
		}
	}
	
	#endregion
	
	#region C_TOR
	
	public ToolAction(Tool tool, AvailableAction action) : base(action)
	{
		_tool				= 	tool;
	}
	
	#endregion
	
	#region METHODS
	
	public override bool Apply(ActionController targetActionController)
	{
		// The tool is passed as the only parameter, both to the target controller and to each hand
		// tool.
		object[]	parameters	=	new object[1] {_tool};
		bool appliedResults =	targetActionController.ApplyAction(availableAction, parameters);
		
		if (appliedResults)
		{
			FireActionGameEvent(targetActionController, availableAction, true);
			
			// After the target succeeds, the same action is replayed on the controller of each
			// tool in the player's hands; their results do not change the return value.
			foreach (Tool t in Service.PlayerService.instance.playerHands)
			{
				if (t != null)
				{	
		 			t.actionController.ApplyAction(availableAction, parameters);
				}
			}
			
			return true;
		}
		else
		{
			FireActionGameEvent(targetActionController, availableAction, false);
			return false;
		}
		
	}
	
	public override void BeforeApply(ActionController targetActionController, float duration)
	{
		base.BeforeApply(targetActionController, duration);
		if (_tool != null)
		{
			_tool.actionController.BeforeApply(availableAction, duration);
		}
	}
	
	public override void AfterApply(ActionController targetActionController, float duration)
	{
		base.AfterApply(targetActionController, duration);
		if (_tool != null)
		{
			_tool.actionController.AfterApply(availableAction, duration);
		}
	}
	
	protected override void FireActionGameEvent(ActionController targetActionController, GameEvent gameEvent)
	{
		if (tool != null)
		{
			gameEvent.tool = tool;
			
			if (tool.sharedData != null)
			{
				// The event gets its own Lot, built from the tool's shared data.
				gameEvent.lot =  new Lot(tool.sharedData.lot);
			}
		}
		base.FireActionGameEvent(targetActionController, gameEvent);
	}
	
	/// <summary>
	/// Returns true when no tool is required or the required tool is already in its hand. When
	/// auto-tool is set it fetches the tool through TakeTool. It fails for a required tool that is
	/// not auto or that ToolsService cannot find.
	/// </summary>
	protected bool				PrepareRequiredTool()
	{
		if (availableAction._requiredTool != Service.ToolTypes.None)
		{
			if (availableAction._isAutoTool)
			{
				Tool	rt =	Service.ToolsService.instance.GetTool(availableAction._requiredTool);
				Service.PlayerService p =	Service.PlayerService.instance;
				
				if (rt == null)
					return false;
				
				if (p.playerHands[Convert.ToInt32(rt.hand)] != rt)
					return p.TakeTool(rt, false, availableAction._isAutoTool);
				
				return true;
			}
			else
			{	
				return false;
			}
		}
		
		return true;
	}
	
	public override bool CheckConstraints(ActionController targetActionController)
	{
		// Only a repair without a tool checks the hands: each held tool goes to
		// ReturnWithCheckTutorial at its current position, and the first false result fails the
		// check.
		if ((tool == null) && (actionType == Service.ActionTypes.Repair))
		{
			foreach (Tool t in Service.PlayerService.instance.playerHands)
			{
				if (t == null)
					continue;
				
				if (!Service.PlayerService.instance.ReturnWithCheckTutorial(t, false, false, false, t.cachedTransform.position))
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	#endregion
}


public class TakeToolAction : ToolAction
{
	#region C_TOR
	
	public TakeToolAction (Tool tool, AvailableAction action) : base (tool, action) 
	{
		// Registers this description as the tool's take action; a null tool is skipped here, but
		// BeforeApply and Apply need one.
		if (_tool != null)
		{
			_tool.takeAction				= action;
		}
	}
	
	#endregion
	
	#region METHODS
	
	public override void BeforeApply(ActionController targetActionController, float duration)
	{
		Service.PlayerService p				= Service.PlayerService.instance;
		Tool t 								=	_tool;
		
		bool isReturnAllowedByHand			= true;
		// Each tool held in a hand other than this tool's own hand must allow Any or this tool's
		// type; otherwise ReturnTool for this tool's hand is skipped.
		foreach (Tool h in p.playerHands)
		{
			if ((h == null) || (h == p.playerHands[Convert.ToInt32(t.hand)]))
				continue;
			
			if ((h.allowedAnotherTool != Service.ToolTypes.Any) && (h.allowedAnotherTool != t.toolType))
			{
				isReturnAllowedByHand 	= false;
				break;
			}
		}
		
		
		GFieldItem cachedGFieldItem	= null;
		Vector3 position			= t.cachedTransform.position;
		Vector3 	bottomLeftPosition	= t.cachedTransform.position;
		if (t.sharedData != null)
		{
			cachedGFieldItem		= t.sharedData.gFieldItem;
		}
			
		if (cachedGFieldItem != null)
		{
			// When the tool sits on a grid item, the return position is the tool's position
			// shifted by that item's templateBottomLeft offset.
			bottomLeftPosition		= position + cachedGFieldItem.templateBottomLeft;	
		}
			
		if (isReturnAllowedByHand)
		{
			p.ReturnTool(t.hand, false, false, false, bottomLeftPosition);
		}
		
		base.BeforeApply(targetActionController, duration);
	}
	
	public override bool Apply(ActionController targetActionController)
	{
		Service.PlayerService p				= Service.PlayerService.instance;
		Tool t 								=	_tool;
		
		bool isReturnAllowedByHand			= true;
		foreach (Tool h in p.playerHands)
		{
			if ((h == null) || (h == p.playerHands[Convert.ToInt32(t.hand)]))
				continue;
			
			if ((h.allowedAnotherTool != Service.ToolTypes.Any) && (h.allowedAnotherTool != t.toolType))
			{
				isReturnAllowedByHand 	= false;
				break;
			}
		}
		
		
		GFieldItem cachedGFieldItem	= null;
		Vector3 position			= t.cachedTransform.position;
		Vector3 	bottomLeftPosition	= t.cachedTransform.position;
		if (t.sharedData != null)
		{
			cachedGFieldItem		= t.sharedData.gFieldItem;
		}
			
		if (cachedGFieldItem != null)
		{
			bottomLeftPosition		= position + cachedGFieldItem.templateBottomLeft;	
		}
		
		// The chain short-circuits: the target is asked only after the hand has been freed, and a
		// failed ApplyAction leaves that return already done.
		if 	(	isReturnAllowedByHand
				&& 	p.ReturnTool(t.hand, false, false, false, bottomLeftPosition)
				&& 	targetActionController.ApplyAction(availableAction, null))
		{
			// A false result is logged as an error, but the action still reports success.
			if (!p.TakeTool(t, true, false))
			{	
				Debug.LogError("ActionController - player.TakeTool must be 'true'");
			}
				
			FireActionGameEvent(targetActionController, availableAction, true);
				
			if 	(	(cachedGFieldItem != null)
					&& 	(Service.GFieldService.instance.gFieldController != null)
				)	
			{
				// Uses the position read before the take, so the grid item is unset where the tool
				// was.
				Service.GFieldService.instance.gFieldController.UnsetGFieldItem(cachedGFieldItem, position, true);
			}
			
			return true;
		}
		else
		{
			FireActionGameEvent(targetActionController, availableAction, false);
			return false;
		}
	}
	#endregion
}

public class PutToolAction : ToolAction
{
	#region C_TOR
	
	public PutToolAction (Tool tool, AvailableAction action) : base (tool, action) 
	{
		if (_tool != null)
		{
			_tool.putAction				= action;
		}
	}
	
	#endregion
	
	#region METHODS
	
	public override bool Apply(ActionController targetActionController)
	{
		Service.PlayerService p				= Service.PlayerService.instance;
		
		// Success follows only from returning the tool from its hand, at Vector3.zero; the target
		// controller's ApplyAction is not called here.
		if (p.ReturnTool(_tool.hand, false, false, false, Vector3.zero))
		{
			FireActionGameEvent(targetActionController, availableAction, true);
			return true;
		}
		else
		{
			FireActionGameEvent(targetActionController, availableAction, false);
			return false;
		}
	}
	#endregion
}
