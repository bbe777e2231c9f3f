/*
 * Action controller for a plant. In normal mode it adds soil and extended-hoe actions to the base
 * action list depending on tracked state flags, and passes apply steps to the base. With DEVExp
 * set, the action list, current state and apply steps go to the plant model's state manager
 * instead. Inspector arrays of condition states drive the flags through activate/deactivate
 * handlers, which are subscribed in _Start and HandlersStageInit and removed in _OnDestroy. Static
 * fields remember the delete-plant dialog's answer across all plants, and static properties lazily
 * build shared tool actions.
 */
using System.Collections.Generic;
using Service;
using UnityEngine;

public class PlantActionController : ActionController
{
	#region properties
	public bool DEVExp = false;
	public Plant _plant;
	/// <summary>
	/// The latest dialog answer: true for Ok, false for Cancel. It is static, so it is shared by
	/// every plant.
	/// </summary>
	[HideInInspector] 
	public static bool lastDeletePlant;
	[HideInInspector]
	public static Service.FruitTypes lastDeletePlantType = Service.FruitTypes.None;
	[HideInInspector]
	public static bool lastShowDeletePlantDialog = true;
	/// <summary>
	/// Reset to true each time the dialog opens, and cleared when "don't ask" is ticked. It takes
	/// effect only once an answer copies it into lastShowDeletePlantDialog.
	/// </summary>
	[HideInInspector]
	public static bool currentShowDeletePlantDialog = true;
	[HideInInspector]
	public static Service.FruitTypes currentDeletePlantType = Service.FruitTypes.None;

	/// <summary>
	/// Commits the pending fruit type and "don't ask" choice together with the answer. Closing
	/// without answering commits nothing.
	/// </summary>
	public static void OnOkDeletePlant()
	{
		lastDeletePlantType = currentDeletePlantType;
		lastShowDeletePlantDialog = currentShowDeletePlantDialog;
		lastDeletePlant = true;
	}

	public static void OnCancelDeletePlant()
	{
		lastDeletePlantType = currentDeletePlantType;
		lastShowDeletePlantDialog = currentShowDeletePlantDialog;
		lastDeletePlant = false;
	}

	/// <summary>
	/// Asks before the hoe digs up a living plant. When "don't ask" was ticked for this fruit the
	/// last time, that answer stands and no dialog is shown. The dialog's buttons hand the choice to
	/// OnOkDeletePlant and OnCancelDeletePlant.
	/// </summary>
	public static void ShowDeletePlantDialog(PlantActionController plantActionController)
	{
		currentDeletePlantType = plantActionController._plant.fruit;
		// Example: "don't ask" is ticked and the user answers for fruit X. Later calls for X
		// return here and leave lastDeletePlant at that answer, but the first call for a different
		// fruit shows the dialog again.
		if (!lastShowDeletePlantDialog && lastDeletePlantType == currentDeletePlantType)
		{
			return;
		}
		currentShowDeletePlantDialog = true;

		// The callbacks are set on the loaded object on every call, so they always refer to the
		// current static fields.
		GameObject goDialog = Service.ResourcesService.instance.resourceManager.LoadFromResources("gui.dialog.delete.plant.prefab") as GameObject;
		DeletePlantDialog dialog = goDialog.GetComponent<DeletePlantDialog>();
		dialog.onDialogOk = delegate { OnOkDeletePlant(); };
		dialog.onDialogCancel = delegate { OnCancelDeletePlant(); };
		// The checkbox is inverted: checked means do not show the dialog next time.
		dialog.onDontAsk = delegate(DeletePlantDialog d) { currentShowDeletePlantDialog = !d.cbDontAsk.isChecked; };
	}

    public ConditionState[] useCanStates;
    public ConditionState[] useHoeStates;
    public ConditionState[] useSoilStates;
    public ConditionState[] gatherFruitsStates;
    
    public static AbstractAction useCanAction
    {
        get
        {
            // Created once on first access and shared by all plants. The AvailableAction uses
            // ToolTypes.None as its third argument, and the factory receives null as its second.
            if (_useCanAction == null)
            {
                _useCanAction = Service.ActionsService.instance.actionFactory.CreateAction(new AvailableAction(ActionTypes.UseTool, ToolTypes.Can, ToolTypes.None), null);
            }
            return _useCanAction;
        }
    }

	public static AbstractAction useHoeAction
	{
		get
		{
			if (_useHoeAction == null)
			{
				_useHoeAction = Service.ActionsService.instance.actionFactory.CreateAction(new AvailableAction(ActionTypes.UseTool, ToolTypes.Hoe, ToolTypes.None), null);
			}
			return _useHoeAction;
		}
	}

	public static AbstractAction useSoilAction
	{
		get
		{
			if (_useSoilAction == null)
			{
				_useSoilAction = Service.ActionsService.instance.actionFactory.CreateAction(new AvailableAction(ActionTypes.UseTool, ToolTypes.Soil, ToolTypes.None), null);
			}
			return _useSoilAction;
		}
	}

	/// <summary>
	/// The extended hoe action, offered by availableActionsList only while digging up the plant is
	/// allowed.
	/// </summary>
	public static AbstractAction useHoeExtAction
	{
		get
		{
			if (_useHoeExtAction == null)
			{
			    _useHoeExtAction = Service.ActionsService.instance.actionFactory.CreateAction(new AvailableAction(ActionTypes.UseToolExt, ToolTypes.Hoe, ToolTypes.None), null);
			}
			return _useHoeExtAction;
		}
	}

    private static AbstractAction _useCanAction = null;
    private static AbstractAction _useHoeAction = null;
	private static AbstractAction _useHoeExtAction = null;
	private static AbstractAction _useSoilAction = null;

	/// <summary>
	/// When false, useHoeExtAction is not added to the available actions.
	/// </summary>
	public bool allowToDeletePlant = true;

    public bool isUseHoeState
    {
        get
        {
            return _isUseHoeState;
        }
    }

    public PlantDataModel dataModel
    {
        get
        {
            return _dataModel;
        }
    }

    private PlantDataModel _dataModel;
    private bool _isUseCanState = false;
	private bool _isUseHoeState = false;
	private bool _isUseSoilState = false;
    private bool _isGatherFruitsState = false;
	#endregion
	#region overrides

	protected override void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);

		if (sharedData != null) {
			sharedData.underLockedArea = false;
		}
	}

	public override List<AbstractAction> availableActionsList {
		get
		{
			// The base list is copied before anything may be added, so it is never modified here.
			// Example: hoe and soil flags both false and deletion allowed gives base +
			// useSoilAction + useHoeExtAction. With the hoe flag true, the base actions come back
			// unchanged. Under DEVExp the list holds only the action of the model's current state.
			List<AbstractAction> actionsList = null;
			if (!DEVExp) {
				actionsList = base.availableActionsList;

				if (!_isUseHoeState || !_isUseSoilState) {
					actionsList = new List<AbstractAction>(actionsList);
				}

				if (!_isUseHoeState) {
					if (!_isUseSoilState) {
						actionsList.Add(PlantActionController.useSoilAction);
					}
					if(allowToDeletePlant) {
						actionsList.Add(PlantActionController.useHoeExtAction);
					}
				}
			} else {
				actionsList = new List<AbstractAction>();
				actionsList.Add (this._plant.model.stateManager.currentState.runtimeData.abstractAction);
			}
			return actionsList;
		}
	}

	public override List<AbstractAction> availableActionsListWithoutExt {
		get
		{
			List<AbstractAction> actionsList = null;
	        if (!DEVExp) {
	            actionsList = base.availableActionsListWithoutExt;
			} else {
				// Under DEVExp there is no separate ext-free list, so the full list is returned.
				actionsList = this.availableActionsList;
			}
	        return actionsList;
		}
	}

	public override IState currentState {
		get {
			if (DEVExp) {
				return this._plant.model.stateManager.currentState;
			} else {
				// Reads the state through the data model's plant. dataModel is null until _Start
				// or LinkStageInit has fetched it.
				return dataModel.plant.actionController.stateManager.currentState;
			}
		}
	}

    /// <summary>
    /// In DEVExp mode this and the three apply methods below skip the base and call the plant
    /// model's state manager. ApplyAction then drops its args.
    /// </summary>
    public override void BeforeApply(AvailableAction action, float duration)
	{
		if (!DEVExp) {
			base.BeforeApply(action, duration);
		} else {
			this._plant.model.stateManager.BeforeApply(action, duration);
		}
    }

    public override void BreakBeforeApply(AvailableAction action, float duration)
    {
		if (!DEVExp) {
			base.BreakBeforeApply(action, duration);
		} else {
			this._plant.model.stateManager.BreakBeforeApply(action, duration);
		}
    }

	public override bool ApplyAction(AvailableAction action, object[] args)
	{
		if (DEVExp) {
			return this._plant.model.stateManager.ApplyAction(action);
		} else {
			return base.ApplyAction(action, args);
		}
    }

    public override void AfterApply(AvailableAction action, float duration)
    {
		if (!DEVExp) {
			base.AfterApply(action, duration);
		} else {
			this._plant.model.stateManager.AfterApply(action, duration);
		}
    }

    public void ResetWater()
    {
        if (_dataModel == null) {
            return;
        }
    }

    /// <summary>
    /// Scans the held tool descriptors for the state type. NeedWater gives NeedCan for a non-can;
    /// an empty can gives NeedCanFilling and stops. Example: [Hoe] gives NeedCan, and [empty Can]
    /// gives NeedCanFilling. For GatherFruit, Weed and NeedSoil, a matching tool sets None and
    /// stops, and otherwise the specific Need tip remains. Grow always gives NeedWaiting. An empty
    /// array yields None except in Grow.
    /// </summary>
    protected override PlayerHelpTipsTypes _HelpTipsType(Service.ToolDescriptor[] toolDescriptors)
    {
		var helpTipsType = PlayerHelpTipsTypes.None;
		var descriptor = _plant.model.stateManager.currentState.stateDescriptor;

		if (descriptor.stateType == PlantStateTypes.NeedWater) {
			foreach (var item in toolDescriptors) {
				if (!item.isCan) {
					helpTipsType = PlayerHelpTipsTypes.NeedCan;
				} else if (item.tool.filled == 0) {
					helpTipsType = PlayerHelpTipsTypes.NeedCanFilling;
					break;
				}
			}
		} else if (descriptor.stateType == PlantStateTypes.GatherFruit) {
			foreach (var item in toolDescriptors) {
				if (!item.isBasket) {
					helpTipsType = PlayerHelpTipsTypes.NeedBasket;
				} else {
					helpTipsType = PlayerHelpTipsTypes.None;
					break;
				}
			}
		} else if (descriptor.stateType == PlantStateTypes.Weed) {
			foreach (var item in toolDescriptors) {
				if (!item.isHoe) {
					helpTipsType = PlayerHelpTipsTypes.NeedHoe;
				} else {
					helpTipsType = PlayerHelpTipsTypes.None;
					break;
				}
			}
		} else if (descriptor.stateType == PlantStateTypes.NeedSoil) {
			foreach (var item in toolDescriptors) {
				if (!item.isSoil) {
					helpTipsType = PlayerHelpTipsTypes.NeedSoil;
				} else {
					helpTipsType = PlayerHelpTipsTypes.None;
					break;
				}
			}
		} else if (descriptor.stateType == PlantStateTypes.Grow) {
			helpTipsType = PlayerHelpTipsTypes.NeedWaiting;
		}

		return helpTipsType;
    }

    #endregion
    #region initialization
    protected override void _InitActionControllerType()
    {
        if (actionControllerType == ActionControllerTypes.None)
        {
            actionControllerType = ActionControllerTypes.Plant;
        }
    }

    #region state handlers
    /// <summary>
    /// These handlers only flip flags. _isUseHoeState is read by availableActionsList and
    /// isUseHoeState.
    /// </summary>
    private void OnUseCanStateActivate(AbstractState state)
    {
        _isUseCanState = true;
    }

    private void OnUseCanStateDeactivate(AbstractState state)
    {
        _isUseCanState = false;
    }

	private void OnUseHoeStateActivate(AbstractState state)
	{
		_isUseHoeState = true;
	}
	
	private void OnUseHoeStateDeactivate(AbstractState state)
	{
		_isUseHoeState = false;
	}

    private void OnGatherFruitsStateActivate(AbstractState state)
    {
        _isGatherFruitsState = true;
    }

    private void OnGatherFruitsStateDeactivate(AbstractState state)
    {
        _isGatherFruitsState = false;
    }
    #endregion

    /// <summary>
    /// Clears underLockedArea, caches the data model and subscribes the flag handlers. Null array
    /// entries are skipped.
    /// </summary>
    protected override void _Start()
    {
        base._Start();

		if (sharedData != null) {
			sharedData.underLockedArea = false;
		}

        _dataModel = GetComponent<PlantDataModel>();

        foreach (var item in useCanStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnUseCanStateActivate;
                item.onStateDeactivate += OnUseCanStateDeactivate;
            }
        }

        foreach (var item in useHoeStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnUseHoeStateActivate;
                item.onStateDeactivate += OnUseHoeStateDeactivate;
            }
        }

        foreach (var item in gatherFruitsStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnGatherFruitsStateActivate;
                item.onStateDeactivate += OnGatherFruitsStateDeactivate;
            }
        }
    }

    protected override void _Update()
    {
		base._Update();
    }

    /// <summary>
    /// Removes the handlers added at subscription, skipping null entries as before, and then runs
    /// the base teardown.
    /// </summary>
    protected override void _OnDestroy()
    {
        foreach (var item in useCanStates)
        {
            if (item != null)
            {
                item.onStateActivate -= OnUseCanStateActivate;
                item.onStateDeactivate -= OnUseCanStateDeactivate;
            }
        }

        foreach (var item in useHoeStates)
        {
            if (item != null)
            {
                item.onStateActivate -= OnUseHoeStateActivate;
                item.onStateDeactivate -= OnUseHoeStateDeactivate;
            }
        }

        foreach (var item in gatherFruitsStates)
        {
            if (item != null)
            {
                item.onStateActivate -= OnGatherFruitsStateActivate;
                item.onStateDeactivate -= OnGatherFruitsStateDeactivate;
            }
        }

        base._OnDestroy();
    }
	#endregion
	#region stages
	/// <summary>
	/// Caches the data model on the stage-based init path, the same way _Start does.
	/// </summary>
	public override void LinkStageInit()
	{
		base.LinkStageInit();
		this._dataModel = GetComponent<PlantDataModel>();
	}

	/// <summary>
	/// Subscribes the same flag handlers as _Start, for objects set up through the stage sequence.
	/// </summary>
	public override void HandlersStageInit()
	{
		base.HandlersStageInit();

        foreach (var item in useCanStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnUseCanStateActivate;
                item.onStateDeactivate += OnUseCanStateDeactivate;
            }
        }
        
        foreach (var item in useHoeStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnUseHoeStateActivate;
                item.onStateDeactivate += OnUseHoeStateDeactivate;
            }
        }

        foreach (var item in gatherFruitsStates)
        {
            if (item != null)
            {
                item.onStateActivate += OnGatherFruitsStateActivate;
                item.onStateDeactivate += OnGatherFruitsStateDeactivate;
            }
        }
    }

	/// <summary>
	/// underLockedArea is cleared here as well as in OnResolveSharedData and _Start, whichever of
	/// them runs.
	/// </summary>
	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

		if (sharedData != null) {
			sharedData.underLockedArea = false;
		}
	}
	#endregion
}
