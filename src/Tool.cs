/*
 * Moves a tool between its box and the player's hands as its inbox and in-hands states activate.
 * Each state change reparents the tool's transform and its optional 3D model and keeps basePlace
 * as the tool's offset from the box. Return and ToPlayerHand apply the put or take action through
 * the action controller before they set a new movement target. Upgrades raise the level, capacity
 * and repeat count and keep the shared lot and the ToolsService minimum-level counter in step.
 * basePlace and the box link are saved and restored with the scene. The tool registers with
 * ToolsService and subscribes to its states either in _Awake or in the staged init methods, and
 * _OnDestroy reverses both.
 */
using System.Collections.Generic;
using Service;
using UnityEngine;
using Extensions;

public class Tool : MovementController, ITool, IServiceStageInit
{
    protected PlayerService _player = PlayerService.instance;
    protected bool _isFree = true;
    [SerializeField]
    protected int _repeatAnimation = 1;
    [HideInInspector, SerializeField]
    protected int _level;

    public override void ComponentStageInit()
    {
        base.ComponentStageInit();


        // basePlace calculation from cachedTransform.position - boxObject.transform.position
        if (boxObject != null)
        {
            // basePlace is measured against the boxObject held before this point; the parent is
            // taken as boxObject only afterwards.
            basePlace = cachedTransform.position - boxObject.transform.position;
        }
        if (cachedTransform.parent != null)
        {
            boxObject = cachedTransform.parent.gameObject;
        }

        // Each virtual property is assigned to itself so that an overriding setter runs with the
        // current value. In this class these setters do nothing.
        capacity = capacity;
        filled = filled;
        ViewUpgrade();
    }

    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);

        // basePlace is restored from a float array, and boxObject is resolved through the saved
        // link.
        basePlace = basePlace.ToVector3(mementoComponent.GetFieldValue<float[]>(VECTOR3_BASE_PLACE));
        boxObject = mementoComponent.GetLinkFieldValue(BOX_OBJECT);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(VECTOR3_BASE_PLACE, basePlace.ToArray());
        // Saving needs boxObject to carry a Savable component, whose uid becomes the link resolved
        // on load.
        Savable savable = boxObject.GetComponent<Savable>();
        mementoComponent.AddLink(BOX_OBJECT, savable.uid);
    }

    /// <summary>
    /// Keys under which basePlace and the box link are stored in the saved component.
    /// </summary>
    private const string VECTOR3_BASE_PLACE = "basePlace";
    private const string BOX_OBJECT = "boxObject";

    /// <summary>
    /// Offset of the tool from its box object. Return adds it to the box position to find where the
    /// tool goes back to.
    /// </summary>
    public Vector3 basePlace;
    [HideInInspector]
    public ToolArea toolArea;
    public ActionController actionController;
    public GameObject boxObject;
    public AbstractState inboxState;
    public AbstractState inhandsState;

    public ToolTypes toolType;
    public ToolTypes allowedAnotherTool = ToolTypes.Any;
    public Hands hand;
    public Transform parentHand;
    public bool upgradable;
    [HideInInspector]
    public List<ConditionState> states = new List<ConditionState>();
    public GFieldItem _gFieldItem;

    protected AvailableAction _putAction;
    protected AvailableAction _takeAction;
    protected WarnMessageController[] _warnMessageControllers;

    public virtual int repeat
    {
        get { return _repeatAnimation; }
        set { _repeatAnimation = value; }
    }
    public AvailableAction putAction
    {
        get { return _putAction; }
        set { _putAction = value; }
    }
    public AvailableAction takeAction
    {
        get { return _takeAction; }
        set { _takeAction = value; }
    }
    public bool isFree
    {
        get { return _isFree; }
        set { _isFree = value; }
    }

    public virtual UpdateSliderDataHandler onUpdateSliderData { get { return _onUpdateSliderData; } set { _onUpdateSliderData = value; } }
    /// <summary>
    /// The base tool holds no capacity or fill count: both getters return 0 and both setters ignore
    /// the value.
    /// </summary>
    public virtual int capacity { get { return 0; } set { } }
    public virtual int filled { get { return 0; } set { } }
    public virtual int level { get { return _level; } set { _level = value; } }
    public virtual UpgradeDescriptor_ upgradeDescriptor { get { return null; } }
    public WarnMessageController[] warnMessageControllers { get { return _warnMessageControllers; } }

    /// <summary>
    /// A null descriptor makes no change. Otherwise its level, capacity and repeat are passed on.
    /// </summary>
    public void Upgrade(UpgradeDescriptor_ ud)
    {
        if (ud == null)
            return;

        Upgrade((int)ud.upgradeLevel, ud.capacity, ud.repeat);
    }

    /// <summary>
    /// Does nothing unless the tool is upgradable. The shared lot's upgrade level is only ever
    /// raised, and capacity is set even when the level does not rise.
    /// </summary>
    public void Upgrade(int newLevel, int newCapacity, int newRepeat)
    {
        if (!upgradable)
            return;

        if (sharedData != null && sharedData.lot.objectType == ShelfTypes.Tools && sharedData.lot.upgradeLevel < (UpgradeLevel)newLevel)
            sharedData.lot.upgradeLevel = (UpgradeLevel)newLevel;
        capacity = newCapacity;

        // The rest runs only for a higher level. For example, moving from level 1 to 2 while
        // ToolsService's minimum level is 1 decrements the minimum-level counter once, and then
        // the new values are copied into the upgrade descriptor when one exists.
        if (level < newLevel)
        {
            if ((int)ToolsService.instance.minUpgradeLevel == level)
                ToolsService.instance.minLevelCounter--;

            level = newLevel;
            capacity = newCapacity;
            repeat = newRepeat;
            if (upgradeDescriptor != null)
            {
                upgradeDescriptor.upgradeLevel = (UpgradeLevel)level;
                upgradeDescriptor.capacity = newCapacity;
                upgradeDescriptor.repeat = newRepeat;
            }
            ViewUpgrade();
        }
    }
    public virtual void ViewUpgrade() { }

    #region MovementController

    /// <summary>
    /// Only arrival in the box has an effect here: it unlocks the tool, shows the area shadow and
    /// re-enables a disabled grid item unless the tool sits in a prize carpet slot.
    /// </summary>
    public override void OnArrived()
    {
        if (inboxState.isActive)
        {
            Locked = false;
            if (toolArea != null && toolArea.spriteShadow != null)
                toolArea.spriteShadow.renderer.enabled = true;
            if (_gFieldItem != null && !_gFieldItem.enabled && (sharedData == null || sharedData.prizeCarpetSlot == null))
            {
                _gFieldItem.enabled = true;
                _gFieldItem.cachedTransform.localScale = Vector3.one;
                _gFieldItem.NormalizePosition(true);
            }
        }
        base.OnArrived();
    }

    #endregion
    public virtual bool IsFree()
    {
        return isFree;
    }

    /// <summary>
    /// An auto tool is unlocked first so its return always proceeds, while a locked manual tool
    /// returns false. If boxObject is null the method logs a warning and still returns true.
    /// </summary>
    public virtual bool Return(bool notApplyAction, bool isAutoTool, bool usePosition, Vector3 baseReturnPosition)
    {
        if (isAutoTool)
        {
            Locked = false;
        }

        if (Locked == false)
        {
            if (boxObject != null)
            {
                // The target starts at box position plus basePlace. The tool area's grid item
                // position replaces it when an area exists, and usePosition forces the
                // box-relative position back.
                var position = boxObject.transform.position + basePlace;
                if (toolArea != null)
                    position = toolArea.gFieldItem.cachedTransform.position;
                if (usePosition)
                {
                    position = boxObject.transform.position + basePlace;
                }

                // The put action is applied before the move, and a failed action cancels the
                // return. On success basePlace is recomputed from the chosen position, the tool
                // moves there and is locked again.
                if (notApplyAction || (putAction != null && actionController.ApplyAction(putAction, null)))
                {
                    basePlace = position - boxObject.transform.position;
                    FireTargetChanged(position, "Tool.Return");
                    Locked = true;
                }
                else{
                    return false;
                }
            }
            else
                Debug.LogWarning("Return.boxObject := null");
            return true;
        }
        return false;
    }
    /// <summary>
    /// Moves toward the player only when the take action succeeds or notApplyAction skips it.
    /// </summary>
    public virtual bool ToPlayerHand(bool notApplyAction)
    {
        if (notApplyAction || actionController.ApplyAction(takeAction, null))
        {
            FireTargetChanged(PlayerService.instance.playerGameObject.transform.position, "Tool.ToPlayerHand");
            return true;
        }
        return false;
    }
    /// <summary>
    /// Offers the warning to each warn message controller in turn and stops at the first that
    /// accepts it. Returns false when none accepts or there are no controllers.
    /// </summary>
    public bool AddWarnMessage(AvailableAction action, int countOfTimesToComplete, int timesCounter)
    {
        foreach (WarnMessageController warnController in _warnMessageControllers)
        {
            if (warnController.AddWarn(action, countOfTimesToComplete, timesCounter))
            {
                return true;
            }
        }
        return false;
    }

    public virtual void ShowHelp()
    {
        StartCoroutine(sharedData.tutorialController.ShowHelp());
    }

    /// <summary>
    /// A tool taken from a prize carpet slot gets the GUI tool box as its box object, and the slot
    /// is released.
    /// </summary>
    public void _SetupTakeFromPrizeCarpet()
    {
        if (sharedData != null && sharedData.prizeCarpetSlot != null)
        {
            boxObject = GuiService.instance.guiManager.toolBox.gameObject;
            sharedData.prizeCarpetSlot.Unset();
        }
    }

    #region event methods

    protected event UpdateSliderDataHandler _onUpdateSliderData;
    protected void _FireUpdateSliderData()
    {
        _DispatchEvent(_onUpdateSliderData, null, "[Tool] OnUpdateSliderData");
    }

    #endregion

    /// <summary>
    /// boxObject falls back to the parent object, or else to the GUI tool box. The level is then
    /// synced from the shared lot, and the tool is reparented into the box unless it sits in a
    /// prize carpet slot.
    /// </summary>
    protected virtual void InboxStateActivateHandler(AbstractState state)
    {
        if (boxObject == null)
        {
            if (cachedTransform.parent != null)
            {
                boxObject = cachedTransform.parent.gameObject;
            }
            else
            {
                boxObject = GuiService.instance.guiManager.toolBox.gameObject;
            }
        }
        if (sharedData != null)
        {
            sharedData.inbox = true;
            level = (int)sharedData.lot.upgradeLevel;
            ViewUpgrade();
        }
        if (sharedData != null && sharedData.prizeCarpetSlot == null)
        {
            cachedTransform.parent = boxObject.transform;
        }
        cachedTransform.localScale = Vector3.one;
        cachedTransform.eulerAngles = Vector3.zero;

        // The 3D model goes back to its base layer and its base local transform under its own
        // parent, but only when every piece it needs exists.
        if (sharedData == null)
            return;
        if (sharedData.d3Controller == null)
            return;

        _3DController _d3Controller = sharedData.d3Controller;
        if (_d3Controller.go3dModel == null)
            return;
        if (_d3Controller.goParent == null)
            return;

        _d3Controller.go3dModel.gameObject.SSetLayer(_d3Controller.baseLayer, true);
        _d3Controller.go3dModel.parent = _d3Controller.goParent;
        _d3Controller.go3dModel.localPosition = _d3Controller.basePosition;
        _d3Controller.go3dModel.localEulerAngles = _d3Controller.baseEulerAngles;
        _d3Controller.go3dModel.localScale = _d3Controller.baseScale;
    }
    protected virtual void InboxStateDeactivateHandler(AbstractState state)
    {
        // Without a box object the tool's current parent is taken as its box, so this assumes a
        // parent exists.
        if (boxObject == null)
            boxObject = cachedTransform.parent.gameObject;

        if (sharedData != null)
            sharedData.inbox = false;

        if (_gFieldItem != null)
        {
            _gFieldItem.enabled = false;
            _gFieldItem.cachedTransform.localScale = Vector3.one;
        }
        // Records where the tool left the box, so a later Return can bring it back to the same
        // spot.
        basePlace = cachedTransform.position - boxObject.transform.position;
    }
    protected virtual void InhandsStateActivateHandler(AbstractState state)
    {
        _SetupTakeFromPrizeCarpet();
        // Attaches the tool to the player object at zero local offset, so it follows the player.
        cachedTransform.parent = _player.playerGameObject.transform;
        cachedTransform.localPosition = Vector3.zero;

        if (sharedData == null)
            return;
        if (sharedData.d3Controller == null)
            return;
        if (parentHand == null)
            return;

        _3DController _d3Controller = sharedData.d3Controller;
        if (_d3Controller.go3dModel == null)
            return;
        if (_d3Controller.goParent == null)
            return;

        // Moves the 3D model into the hand transform on the hand's layer, using the model's
        // in-hand offsets.
        _d3Controller.go3dModel.gameObject.SSetLayer(parentHand.gameObject.layer, true);
        _d3Controller.go3dModel.parent = parentHand;
        _d3Controller.go3dModel.localPosition = _d3Controller.modelPosition;
        _d3Controller.go3dModel.localEulerAngles = _d3Controller.modelEulerAngles;
        _d3Controller.go3dModel.localScale = _d3Controller.modelScale;
    }
    protected virtual void InhandsStateDeactivateHandler(AbstractState state)
    {
    }
    /// <summary>
    /// Forwards an added action to the player's list of available actions; a null action is
    /// ignored.
    /// </summary>
    protected void AddAction(AbstractAction src, List<AbstractAction> dst)
    {
        if (src != null)
            _player.AddAvailableAction_Unsafe(src);
    }
    protected void AddAction(AbstractAction src, List<AvailableAction> dst)
    {
        if (src != null)
            dst.Add(src.availableAction);
    }
    /// <summary>
    /// Looks up the action in the given list by the uid of its available action and removes the
    /// player's action at that index.
    /// </summary>
    protected void RemoveAction(AbstractAction src, List<AbstractAction> dst)
    {
        if (src != null)
        {
            int index = dst.FindIndex(delegate(AbstractAction action)
            {
                if (action.availableAction.uid == src.availableAction.uid)
                    return true;

                return false;
            });
            if (index != -1)
                _player.RemoveAvailableAction_Unsafe(index);
        }
    }
    protected void RemoveAction(AbstractAction src, List<AvailableAction> dst)
    {
        if (src != null)
        {
            int index = dst.FindIndex(delegate(AvailableAction action)
            {
                if (action.uid == src.availableAction.uid)
                    return true;

                return false;
            });
            if (index != -1)
                _player.RemoveAvailableAction_Unsafe(index);
        }
    }

    /// <summary>
    /// Mirrors the action controller's list changes into the player's available actions.
    /// </summary>
    protected void OnAvailableActionsChanged(AbstractAction action, bool wereAdded)
    {
        if (wereAdded)
        {
            AddAction(action, _player.availableActions);
        }
        else
        {
            RemoveAction(action, _player.availableActions);
        }
    }

    protected override void _Awake()
    {
        base._Awake();

        if (_gFieldItem == null)
            _gFieldItem = GetComponent<GFieldItem>();

        _player = PlayerService.instance;
        _warnMessageControllers = GetComponents<WarnMessageController>();

        // Subscribes to the action controller and to both states; _OnDestroy removes the same
        // handlers.
        actionController.onAvailableActionsChanged += OnAvailableActionsChanged;
        inboxState.onStateActivate += InboxStateActivateHandler;
        inboxState.onStateDeactivate += InboxStateDeactivateHandler;
        inhandsState.onStateActivate += InhandsStateActivateHandler;
        inhandsState.onStateDeactivate += InhandsStateDeactivateHandler;


        // Registers the tool under its type so ToolsService can find it, and takes the parent as
        // its initial box.
        ToolsService.instance.AddTool(this, toolType);
        if (cachedTransform.parent != null)
        {
            boxObject = cachedTransform.parent.gameObject;
        }
    }
    protected override void _Start()
    {
        base._Start();
        // basePlace is taken from the tool's starting position in the scene.
        if (boxObject != null)
        {
            basePlace = cachedTransform.position - boxObject.transform.position;
        }

        capacity = capacity;
        filled = filled;
        ViewUpgrade();
    }
    protected override void _OnDestroy()
    {
        base._OnDestroy();

        actionController.onAvailableActionsChanged -= OnAvailableActionsChanged;
        inboxState.onStateActivate -= InboxStateActivateHandler;
        inboxState.onStateDeactivate -= InboxStateDeactivateHandler;
        inhandsState.onStateActivate -= InhandsStateActivateHandler;
        inhandsState.onStateDeactivate -= InhandsStateDeactivateHandler;

        // Deregisters from ToolsService so the service no longer lists a destroyed tool.
        ToolsService.instance.RemoveTool(this, toolType);
    }

    public virtual void ServiceStageInit()
    {
        ToolsService.instance.AddTool(this, toolType);
    }
    public override void LinkStageInit()
    {
        base.LinkStageInit();

        if (_gFieldItem == null)
            _gFieldItem = GetComponent<GFieldItem>();
        _warnMessageControllers = GetComponents<WarnMessageController>();
    }
    public override void HandlersStageInit()
    {
        base.HandlersStageInit();

        actionController.onAvailableActionsChanged += OnAvailableActionsChanged;
        inboxState.onStateActivate += InboxStateActivateHandler;
        inboxState.onStateDeactivate += InboxStateDeactivateHandler;
        inhandsState.onStateActivate += InhandsStateActivateHandler;
        inhandsState.onStateDeactivate += InhandsStateDeactivateHandler;
    }

    public delegate void UpdateSliderDataHandler();
}
