/*
 * Tracks one multiaction at a time for the player's actions. A press records a start controller
 * through PreBeginMultiaction. A drag (CheckDrag) or AddActions then calls BeginMultiaction, which
 * queues that controller's tasks once and clears it. EndMultiaction still queues the start
 * controller when no multiaction began, unless a tutorial forbids it, and then Reset clears the
 * shared fields. Action lists are filtered against allowedMultiactions by the _Overlap helpers.
 * The instance registers itself with ActionsService both on Awake and at its service init stage.
 */
using Service;
using UnityEngine;
using System.Collections.Generic;

public class MultiactionController : BaseBehaviour, IServiceStageInit
{
	private ActionController _startActionController;
	private bool _isMultiaction;
	private bool _inited;
	private List<AbstractAction> _actions = new List<AbstractAction>();
	public List<AvailableAction> allowedMultiactions;

	public delegate void MultiactionChangedHandler(bool oldValue, bool newValue);
	/// <summary>
	/// The public property exposes the delegate itself, so assigning it replaces every subscriber
	/// rather than adding one.
	/// </summary>
	private event MultiactionChangedHandler _onMultiactionChanged;
	public MultiactionChangedHandler onMultiactionChanged {
		get { return _onMultiactionChanged; }
		set { _onMultiactionChanged = value; }
	}

	public bool isMultiaction {
		get { return _isMultiaction; }
		set
		{
			// Handlers fire only on a real change, with (old, new). Setting the same value twice
			// raises nothing.
			if (_isMultiaction != value) {
				_isMultiaction = value;
				if (_onMultiactionChanged != null)
				{
					_onMultiactionChanged(!value, value);	                    
				}
			}
		}
	}

	public bool isInited {
		get { return _inited;}
	} 

	public void CheckDrag(ActionController drag)
	{
		if (!isMultiaction && drag != null) {
			isMultiaction = true;
			
			if (isMultiaction) {
				BeginMultiaction(_actions);
			}
		}		
	}

	/// <summary>
	/// Scans working tasks from the newest backwards and skips non-tool targets. The first tool
	/// task decides the result. Example: targets [Tool(Can), Plant, Tool(Hoe)] checked for Can stop
	/// at the Hoe task and return false. The player's hands are searched only when no tool task
	/// exists.
	/// </summary>
	public bool CheckWorkingTasks(ToolTypes toolType)
	{
		var workingTasks = PlayerService.instance.taskController.workingTasks;
		var have = false;
		for (var i = workingTasks.Count - 1; i >= 0; i--) {
			if (workingTasks[i].targetActionController.actionControllerType != ActionControllerTypes.Tool) {
				continue;
			}
			var controller = workingTasks[i].targetActionController as ToolActionController;
			have = true;
			if (controller.tool.toolType == toolType) {
				return true;
			}
			break;
		}

		if (!have) {
			var playerHands = PlayerService.instance.playerHands;
			foreach (var tool in playerHands) {
				if (tool != null && tool.toolType == toolType) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Uses the first allowed entry whose tool type matches (None when tool is null). Actions are
	/// narrowed to the allowed list, then optionally to the tool's own actions or the player's
	/// defaults. The method returns true if any remaining action uses that tool type. overlap stays
	/// null when no entry matches.
	/// </summary>
	public bool CheckTool(Tool tool, List<AbstractAction> actions, out List<AbstractAction> overlap, bool toolOverlap = true)
	{
		overlap = null;
		foreach (var item in allowedMultiactions) {
			if ((tool == null && item.toolType == ToolTypes.None) ||
			    (tool != null && item.toolType == tool.toolType)) {
				overlap = _Overlap(actions, allowedMultiactions);
				
				if (toolOverlap) {
					overlap = _Overlap(overlap, tool != null ? tool.actionController.availableActionsList : PlayerService.instance.defaultAvailableActions);
				}
				
				foreach (var a in overlap) {
					if ((tool == null && a.toolType == ToolTypes.None) ||
					    (tool != null && a.toolType == tool.toolType)) {
						return true;
					}
				}
				break;
			}
		}
		return false;
	}

	public void PreBeginMultiaction(ActionController startActionController)
	{
		_startActionController = startActionController;
	}

	/// <summary>
	/// Without a pending start controller this returns and leaves _actions untouched, so a second
	/// call does nothing.
	/// </summary>
	public void BeginMultiaction(List<AbstractAction> actions)
	{
		if (_startActionController == null) {
			return;
		}
		_startActionController.AddTasks();
		_startActionController = null;
		_actions = actions;
	}

	public void Reset()
	{
		_startActionController = null;
		isMultiaction = false;
		_actions = null;
	}

	public List<AbstractAction> GetAllowedMultiactions(List<AbstractAction> availableActions)
	{
		return _Overlap(availableActions, allowedMultiactions);
	}

	/// <summary>
	/// Any pending start controller is queued first with its own actions. _actions then becomes a
	/// copy of the given list, and the result says whether that copy is non-empty.
	/// </summary>
	public bool AddActions(List<AbstractAction> availableActions)
	{
		if (_startActionController != null) {
			BeginMultiaction(_startActionController.availableActions);
		}
		_actions = new List<AbstractAction>(availableActions);
		return _actions.Count > 0;
	}

	public void EndMultiaction()
	{
		var _tutorialQuest = Service.QuestsService.instance.tutorialQuestRenderer;
		// Even when no multiaction began, the start controller's tasks are queued. The exception
		// is a tutorial that needs a multiaction and locks actions.
		if (!_isMultiaction) {
			if (_tutorialQuest == null || !_tutorialQuest.isNeedMultiaction || !_tutorialQuest.isLockedAction) {
				if (_startActionController != null) {
					BeginMultiaction(_startActionController.availableActions);
				}
			}
		}
		Reset();
	}

	/// <summary>
	/// Keeps the items of a1, in order and with duplicates, that a2 contains. Capacity is sized to
	/// the larger list only as a reserve.
	/// </summary>
	private List<AbstractAction> _Overlap(List<AbstractAction> a1, List<AbstractAction> a2)
	{
		var tmpList = new List<AbstractAction>(Mathf.Max(a1.Count, a2.Count));
		foreach (var item in a1) {
			if (a2.Contains(item)) {
				tmpList.Add(item);
			}
		}
		return tmpList;
	}

	/// <summary>
	/// Same filter, but it compares each action's availableAction against the AvailableAction
	/// entries.
	/// </summary>
	private List<AbstractAction> _Overlap(List<AbstractAction> a1, List<AvailableAction> a2)
	{
		var tmpList = new List<AbstractAction>(Mathf.Max(a1.Count, a2.Count));
		foreach (var item in a1) {
			if (a2.Contains(item.availableAction)) {
				tmpList.Add(item);
			}
		}
		return tmpList;
	}

	protected override void _Awake()
	{
		base._Awake();
		Service.ActionsService.instance.multiactionController = this;
	}	

	/// <summary>
	/// Registers again at the service init stage, which _InitContext enrolled this object in.
	/// </summary>
	public void ServiceStageInit()
	{
		Service.ActionsService.instance.multiactionController = this;
	}
	
	#region initialization
	protected override void _InitContext()
	{
		base._InitContext();
		Service.ContextService.instance.AddStage(this);
	}
	#endregion
}
