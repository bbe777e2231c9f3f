/*
 * Runs one player work action on a target action controller as a timed task. Init picks the action
 * the player can perform there, subject to tutorial gating, and sets its duration, sound,
 * animation and effects while pausing the target's state. Update counts elapsed time and fires
 * completion; Process then applies the action through DoTask and calls AfterApply, while Abort
 * undoes the setup instead. _allowedAction records that setup succeeded and gates the
 * action-specific part of each later step. Serialization keeps the timing and the target's uid,
 * which Resolve turns back into a controller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Service;

public class TaskWorking: ActionTask
{
    private const string BOOL_ALLOWED_ACTION = "_allowedAction";
    private const string FLOAT_DURATION = "_duration";
    private const string FLOAT_DURATION_COUNTER = "_durationCounter";
    private const string INT32_ACTION_CONTROLLER_UID = "_actionControllerUid";

    protected ActionController _targetActionController;
    /// <summary>
    /// Holds the target's parent, or its child when it has no parent; Init switches to it when the
    /// primary target is null.
    /// </summary>
    protected ActionController _secondTargetActionController;

    protected PlayerService _player = PlayerService.instance;
    protected bool _allowedAction;
    protected AbstractAction _action;
    protected float _duration;
    /// <summary>
    /// Seconds since the action started. Update adds Time.deltaTime until the value reaches
    /// _duration, and Process sets it back to 0.
    /// </summary>
    protected float _durationCounter;

    /// <summary>
    /// Set by DoTask so the action is applied at most once per Init; Init clears it.
    /// </summary>
    protected bool _doneTask;

    protected bool _isMultiaction;
    
    private int _actionControllerUid;
    /// <summary>
    /// Set when a plant is worked while the multiaction controller has hoe tasks. Update then holds
    /// completion until no DeletePlantDialog exists in the scene.
    /// </summary>
    private bool _waitDeletePlantDialog;
    
    /// <summary>
    /// Used only for Drop actions: the target state and the animation name it had before Init
    /// replaced it with "prepare". Abort and Process put the name back.
    /// </summary>
    private string _baseAnimationName;
    private AbstractState _prepareState;
    
    /// <summary>
    /// Grass effect shown during hoe work; _DiscardUseHoeEffect stops it, releases it and nulls the
    /// field.
    /// </summary>
    private Effect _useHoeEffect;
    
    public Vector3 basePlace;
    
    public TaskWorking(TaskController taskController, ActionController actionController, bool isMultiaction = false) : base(taskController, TaskTypes.Working)
    {
        this._targetActionController = actionController;
        // The parent wins over the child when both exist.
        this._secondTargetActionController = actionController.parentActionController ?? actionController.childActionController;
        this._isMultiaction = isMultiaction;
    }

    public TaskWorking(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The keys match those written in GetObjectData. Only the target's uid is stored, not the
        // controller itself.
        this._allowedAction = info.GetBoolean(BOOL_ALLOWED_ACTION);
        this._duration = info.GetSingle(FLOAT_DURATION);
        this._durationCounter = info.GetSingle(FLOAT_DURATION_COUNTER);
        this._actionControllerUid = info.GetInt32(INT32_ACTION_CONTROLLER_UID);
    }

    public ActionController targetActionController
    {
        get
        {
            return _targetActionController;
        }
    }
    
    public override void Resolve()
    {
        // Must run after deserialization and before Init, because a deserialized task has no
        // second target and Init returns early without a target.
        this._targetActionController = SceneService.instance.ResolveLink<ActionController>(_actionControllerUid);
    }
    
    public override void Init()
    {
        base.Init();
        _doneTask = false;

        if (null == _targetActionController)
        {
            _targetActionController = _secondTargetActionController;
        }
        
        if (null == _targetActionController)
        {
            return;
        }

        _targetActionController.added = false;
        
        TutorialQuestRenderer kirmanTutorialQuest = QuestsService.instance.tutorialQuestRenderer;
        // Tutorial gating applies while the arrow is shown, actions are locked and the step needs
        // no multiaction. The task proceeds only if the target's tutorial controllers still expect
        // this step; otherwise Init returns with no action set up.
        if (kirmanTutorialQuest != null 
            && kirmanTutorialQuest.isArrowShown 
            && kirmanTutorialQuest.isLockedAction)
        {
            if (!kirmanTutorialQuest.isNeedMultiaction) 
            {
                SharedData sharedData = _targetActionController.sharedData;
                TutorialController sharedTutorialController = null;

                TutorialController[] tutorialControllerArray = null;
                // The parent's shared data and the TutorialControllers in the parent's subtree
                // take precedence over the target's own.
                if (_targetActionController.parentActionController != null) 
                {
                    sharedData = _targetActionController.parentActionController.sharedData;

                    tutorialControllerArray = _targetActionController.parentActionController.GetComponentsInChildren<TutorialController>();
                }
                else
                {
                    tutorialControllerArray = _targetActionController.GetComponentsInChildren<TutorialController>();
                }

                if (sharedData != null && sharedData.tutorialController != null)
                {
                    sharedTutorialController = sharedData.tutorialController;

                    // пробежка по всем дочерним объектам, если их нет - берется общий контроллер
                    if (tutorialControllerArray == null || tutorialControllerArray.Length == 0)
                    {
                        tutorialControllerArray = new TutorialController[]{sharedTutorialController};
                    }
                    // makeTask turns true at the first controller that is null, or that shows an
                    // arrow without having executed the current tutorial. For example, with
                    // controllers [executed, pending] the loop stops at the second; if none
                    // qualifies, Init returns.
                    bool makeTask = false;
                    foreach (TutorialController tutorialController in tutorialControllerArray) 
                    {
                        if (tutorialController != null) 
                        {
                            if ((tutorialController.isArrowShown && !tutorialController.IsExecutedTutorial(kirmanTutorialQuest.currentTutorial)))
                            {
                                makeTask =  true;
                            }
                        } 
                        else 
                        {
                            makeTask =  true;
                        }
                        if (makeTask)
                        {
                            break;
                        }
                    }
                    if (!makeTask)
                    {
                        return;
                    }
                }
                else
                {
                    // Without a shared tutorial controller, no work is set up during a locked
                    // tutorial step.
                    return;
                }
            }
        }
        
        // Collects the player's concrete versions of the controller's actions, looking each up
        // first by uid and then as the last matching action. An action the player lacks adds warn
        // messages to held tools whose condition states match it. An action that needs a tool is
        // kept only if the tool is already in hand and offers that action, or if TakeTool
        // succeeds.
        List<AbstractAction> availableActions = new List<AbstractAction>();
        // The first controller-side action the player has a match for; its duration is used when
        // the chosen action needs no tool.
        AbstractAction avalableAction = null;
        foreach (AbstractAction action in _targetActionController.availableActionsList) 
        {
            int actionIndex = -1;
            AbstractAction actionItem = null;
            actionItem = _player.GetActionByUid(action, out actionIndex);
            if (actionItem == null) {
                actionItem = _player.GetLastAction(action, out actionIndex);
            }

            if (actionItem == null) 
            {
                foreach (Tool tool in _player.playerHands) 
                {
                    if (tool != null) 
                    {
                        foreach (ConditionState state in tool.states) 
                        {
                            if (state.availableAction.SoftEquals(action.availableAction)) 
                            {
                                tool.AddWarnMessage(action.availableAction, state.countOfTimesToComplete, state.timesCounter);
                            }
                        }
                    }
                }
            }
            else
            {
                if (avalableAction == null) {
                    avalableAction = action;
                }
                if (actionItem.availableAction._requiredTool != ToolTypes.None) 
                {
                    Tool tool = ToolsService.instance.GetTool(actionItem.availableAction._requiredTool);
                    List<Tool> tools = new List<Tool>(_player.playerHands);
                    if ((tools.Contains(tool) && tool.actionController.availableActions.Contains(action)) || _player.TakeTool(tool, false, true)) {
                        availableActions.Add(actionItem);
                    }
                }
                else
                {
                    availableActions.Add(actionItem);
                }
            }
        }

        if( availableActions.Count > 0 )
        { 
            // Only the first collected action is performed.
            _action = availableActions[0];

            if (!_action.CheckConstraints(_targetActionController))
                return; //Лок выставлять не нужно, потому что выполнить задачу нельзя
                
            // The looping sound is stopped in FireActionCompleted.
            sound = GameService.instance.soundManager.GetSoundByAction(_action.availableAction);
            GameService.instance.soundManager.PlayClipLoop(sound, true);

            // For example, a tool-free player action paired with a 3-second controller-side action
            // runs for 3 seconds.
            if (_action.toolType == ToolTypes.None && avalableAction != null) {
                _duration = avalableAction.availableAction.duration;
            }
            else {
                _duration = _action.availableAction.duration;
            }
            _action.isMultiaction = _isMultiaction;
            _allowedAction = true;

            // The paused state is resumed by DoTask or by Abort.
            _targetActionController.currentState.Pause();

            if( null != taskController.sharedData && null != taskController.sharedData.animationSwitcher )
            {
                Lot lot = null;
                Tool targetTool = null;
                if (null != _targetActionController.sharedData)
                {
                    lot = _targetActionController.sharedData.lot;
                    // For tool-type or untyped lots, the ToolAction's tool goes to the switcher,
                    // and its repeat count is used for the animation below.
                    if (lot.objectType == ShelfTypes.Tools || lot.objectType == ShelfTypes.None)
                    {
                        taskController.sharedData.animationSwitcher.targetTool = targetTool = (_action as ToolAction).tool;
                    }
                }
                taskController.sharedData.animationSwitcher.Switch(_action.availableAction, lot);

                AnimationDescriptor descriptor = taskController.sharedData.animationSwitcher.current;
                if (descriptor != null)
                {
                    // The speed factor is the descriptor action's duration; the repeat count is
                    // the target tool's repeat, or 1 when no tool was chosen.
                    float coef = descriptor.action.duration;
                    int repeatCounter = (targetTool != null) ? targetTool.repeat : 1;
                    taskController.PlayAnimation(descriptor.animationName, taskController.previousAnimationName, descriptor.loop, coef, repeatCounter);
                }
            }

            // BeforeApply is matched by BreakBeforeApply in Abort, or by Apply and then AfterApply
            // when the task is processed.
            _action.BeforeApply(_targetActionController, _duration);
            
            //Чтобы когда выкапывает кусты не думали что урожай уже собрали
            if (_action.availableAction.actionType == ActionTypes.Drop) {
                // Speed is 43 / _duration * 0.65, so a 5-second action plays prepare at 43 / 5 *
                // 0.65 = 5.59.
                _targetActionController.PlayAnimation("prepare", false, (43f / _duration) * 0.65f);
                _prepareState = _targetActionController.currentState as AbstractState;
                _baseAnimationName = _prepareState.animationName;
                _prepareState.animationName = "prepare";
            }

            if (_action.availableAction.actionType == ActionTypes.DropHaulm) 
            {
                // Haulm dropping and soil reloading move the target straight into their state,
                // taken from stateFlow at the index of the StateTypes value.
                targetActionController.stateManager.ChangeState(targetActionController.stateManager.stateFlow[(int)StateTypes.Haluming]);
            }

            if (_action.availableAction.actionType == ActionTypes.ReloadSoil) 
            {
                targetActionController.stateManager.ChangeState(targetActionController.stateManager.stateFlow[(int)StateTypes.ReloadSoil]);
            }

            // The hoe effect starts only when one was obtained.
            if (_InitUseHoeEffect()) {
                _useHoeEffect.Start(true);
            }

            // Plant work waits for the delete-plant dialog when the multiaction controller has
            // working tasks for the hoe extension tool and the plant is not already in its hoe
            // state.
            MultiactionController mc = ActionsService.instance.multiactionController;
            if (
                (targetActionController.actionControllerType == ActionControllerTypes.Plant) && (mc != null) &&
                mc.CheckWorkingTasks(PlantActionController.useHoeExtAction.toolType) && !(targetActionController as PlantActionController).isUseHoeState
            )
                _waitDeletePlantDialog = true;
        }
        else if( _targetActionController.actionControllerType == ActionControllerTypes.Sell)
        {
            //Working to Sell
            _taskController.ShowHelp(PlayerHelpTipsTypes.NeedGather);
        }
        else if (_targetActionController.actionControllerType == ActionControllerTypes.NeighborBox)
        {
            // When no action is usable, a neighbour box gets help built from the target alone.
            _taskController.ShowHelp(_targetActionController);
        }
        else
        {
            // Any other target gets help built from the target and the tools in hand.
            _taskController.ShowHelp(_targetActionController, _player.playerHands);
        }
    }
    
    public override bool Abort ()
    {
        if( true == _allowedAction )
        {
            // An action of type None cannot be aborted: false is returned before any unlocking or
            // base abort.
            if (_action.availableAction.actionType == ActionTypes.None) return false;
            else if (_action.availableAction.actionType == ActionTypes.Drop) {
                // Puts back the state's animation name that Init swapped for "prepare".
                _prepareState.animationName = _baseAnimationName;
            }
            _DiscardUseHoeEffect();
            // Undoes BeforeApply with the same duration, then resumes the state paused in Init.
            _action.BreakBeforeApply(_targetActionController, _duration);
            _targetActionController.currentState.Resume();
            _action.Locked = false;
            _action.isMultiaction = false;
        }
        
        // The unlocking below runs even when no action was set up.
        taskController.StopAnimation();
        _targetActionController.Locked = false;
        if (!_targetActionController.Locked)
            _targetActionController.added = false;
        if (_targetActionController.parentActionController != null) {
            _targetActionController.parentActionController.Locked = false;
        }
        return base.Abort();
    }
    
    public override void ActivateIcon(Vector3 position)
    {
        base.ActivateIcon(position);
        // When the target has a parent, the number icon attaches under the parent's
        // iconNumberParent.
        if (targetActionController.parentActionController != null) {
            taskController.ActivateIconNumber( this, position, targetActionController.parentActionController.iconNumberParent);
        }
        else  {
            taskController.ActivateIconNumber( this, position, _targetActionController.iconNumberParent);
        }
    }
    
    public override void DeactivateIcon()
    {
        // Only an activated icon is torn down.
        if( true == _iconActivated )
        {
            base.DeactivateIcon();
            taskController.DeactivateIconNumber();
        }
    }
    
    public override void Update(GameObject go)
    {
        if( true == _allowedAction )
        {
            // With _duration 2 and 0.5-second frames, the counter reads 0.5, 1, 1.5 and 2 after
            // four updates, and the fifth update takes the completion branch.
            if( _durationCounter < _duration )
            {
                _durationCounter += Time.deltaTime;
            }
            // The work waits for the delete-plant dialog's answer; Cancel undoes it as an abort does.
            else if (!_waitDeletePlantDialog || UnityEngine.Object.FindObjectOfType(typeof(DeletePlantDialog)) == null)
            {
                if (_waitDeletePlantDialog && !PlantActionController.lastDeletePlant)
                {
                    Abort();
                    // Clearing the flag after Abort makes Process skip applying the action.
                    _allowedAction = false;
                }
                FireActionCompleted();
            }                
        }
        else
        {
            // A task whose Init set up no action completes on its first update.
            FireActionCompleted();
        }
    }
    
    public void DoTask()
    {
        // Makes repeat calls do nothing, such as Process calling DoTask after it has already run.
        if( true == _doneTask )
        {
            return;
        }
        _doneTask = true;
        
        if( true == _allowedAction )
        {
            // Marks the current tutorial step as executed on the shared tutorial controller, using
            // the parent's shared data when the target has a parent.
            TutorialQuestRenderer kirmanTutorialQuest = QuestsService.instance.tutorialQuestRenderer;
            
            if (kirmanTutorialQuest != null && kirmanTutorialQuest.isArrowShown 
                && kirmanTutorialQuest.isLockedAction)
            {
                SharedData sharedData = _targetActionController.sharedData;
                TutorialController sharedTutorialController = null;
                if (_targetActionController.parentActionController != null) 
                {
                    sharedData = _targetActionController.parentActionController.sharedData;
                }
                if (sharedData != null && sharedData.tutorialController != null)
                {
                    sharedTutorialController = sharedData.tutorialController;
                    sharedTutorialController.ExecuteTutorial(kirmanTutorialQuest.currentTutorial, true);
                }
            }

            // The effect is released and the state resumed before Apply; Process calls AfterApply
            // afterwards.
            _DiscardUseHoeEffect();
            _targetActionController.currentState.Resume();
            _action.Apply(_targetActionController);
            _action.Locked = false;
            _action.isMultiaction = false;
        }
        // The target and its parent are unlocked whether or not an action ran.
        _targetActionController.Locked = false;
        if (_targetActionController.parentActionController != null) {
            _targetActionController.parentActionController.Locked = false;
        }
    }

    public override void Process()
    {
        // Repeat calls return at once after _processed is set.
        if( true == _processed )
        {
            return;
        }

        DoTask();
        _durationCounter = 0;

        if( true == _allowedAction )
        {
            if (_action.availableAction.actionType == ActionTypes.Drop) {
                _prepareState.animationName = _baseAnimationName;
            }
            _allowedAction = false;
            // AfterApply gets the action's own duration, not _duration, which Init may have taken
            // from the controller-side action.
            _action.AfterApply(_targetActionController, _action.availableAction.duration);
        }
        base.Process();
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);

        info.AddValue(BOOL_ALLOWED_ACTION, this._allowedAction);
        info.AddValue(FLOAT_DURATION, this._duration);
        info.AddValue(FLOAT_DURATION_COUNTER, this._durationCounter);
        info.AddValue(INT32_ACTION_CONTROLLER_UID, this._targetActionController._savable.uid);
    }

    /// <summary>
    /// Only hoe use with UseTool or UseToolExt gets an effect. It is brown grass when a DEVExp
    /// plant's model is in a drying animation, or when the target's state is drying; otherwise it
    /// is plain grass. The result tells whether GetEffect supplied an effect; for other actions it
    /// tells whether an effect is still held.
    /// </summary>
    private bool _InitUseHoeEffect() {
        if (_action.availableAction.actionType == ActionTypes.UseTool || _action.availableAction.actionType == ActionTypes.UseToolExt) {
            if (_action.availableAction.toolType == ToolTypes.Hoe) {
                PlantActionController plant = null;
                EffectTypes effectType = EffectTypes.FlyingGrass;
                if (targetActionController.actionControllerType == ActionControllerTypes.Plant && (plant = targetActionController as PlantActionController).DEVExp) {
                    PlantAnimationTypes animType = plant._plant.model.stateManager.currentState.stateDescriptor.animationSettings.animationType;
                    switch (animType) {
                    case PlantAnimationTypes.DryingYellowLarge:
                    case PlantAnimationTypes.DryingYellowRipe:
                    case PlantAnimationTypes.DryingBrown:
                        effectType = EffectTypes.FlyingGrassBrown;
                        break;
                    }
                }
                else if (targetActionController.stateManager.currentState.isDryingYellow || targetActionController.stateManager.currentState.isDryingBrown) {
                    effectType = EffectTypes.FlyingGrassBrown;
                }
                return GameService.instance.effectManager.GetEffect(effectType, targetActionController.cachedTransform, true, out _useHoeEffect);
            }
        }
        return _useHoeEffect != null;
    }
    /// <summary>
    /// Nulling the field after release makes later calls from Abort or DoTask return early.
    /// </summary>
    private void _DiscardUseHoeEffect() {
        if (_useHoeEffect == null) {
            return;
        }
        _useHoeEffect.Stop();
        GameService.instance.effectManager.ReleaseEffect(_useHoeEffect);
        _useHoeEffect = null;
    }
    
    protected override void FireActionCompleted ()
    {
        // Clears the tool that Init handed to the animation switcher and stops the looping work
        // sound before the base completion.
        if( null != taskController.sharedData && null != taskController.sharedData.animationSwitcher )
        {
            taskController.sharedData.animationSwitcher.targetTool = null;
        }
        GameService.instance.soundManager.Stop(true);
        base.FireActionCompleted ();
    }
}
