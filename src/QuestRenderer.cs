/*
 * Base for the quest renderers: it registers with each quest manager that raises
 * RegisterQuestRenderer, keeps the last started quest and a free-slot count, and sends
 * notifications through a NotificationManager on the same object when showNotificatons is set.
 * Subclasses override CanRender, QuestHandlers and the quest callbacks, and call the base so that
 * notifications and the complete event still fire. Handlers are added in _Awake or
 * HandlersStageInit and removed in OnDestroy, with a flag keeping them from being added twice.
 */
using UnityEngine;

public class QuestRenderer : EventDispatcher, IServiceStageInit
{
    //------------------------------------------
    // Events
    //------------------------------------------
#region CompleteQuest

    public delegate void CompleteQuestHandler(BaseQuest quest);
    private event CompleteQuestHandler _onCompleteQuest;

    /// <summary>
    /// The property hands out and replaces the whole delegate, so assigning to it drops earlier
    /// subscribers.
    /// </summary>
    public CompleteQuestHandler onCompleteQuest
    {
        get
        {
            return _onCompleteQuest;
        }

        set
        {
            _onCompleteQuest = value;
        }
    }

    #endregion

    //------------------------------------------
    // Public Fields
    //------------------------------------------
    public bool showNotificatons = false;
    /// <summary>
    /// -1 means no limit in the subclasses' CanRender checks.
    /// </summary>
    public int questLimit = -1;

    //------------------------------------------
    // Private Fields
    //------------------------------------------
    protected int _questCounter = 0;
    /// <summary>
    /// Box pool, created by subclasses.
    /// </summary>
    protected Util.ObjectRecycler _recyclerBoxes;
    protected bool _defaultHandlers = false;

    public QuestRendererTypes _questRendererType = QuestRendererTypes.None;
    private int _freeQuestSlots;
    private NotificationManager _notificationManager;

    /// <summary>
    /// Set by OnStartQuest and refreshed through _GetStartedQuest before a quest is completed or
    /// broken.
    /// </summary>
    protected BaseQuest     _lastStartedQuest = null;
    //------------------------------------------
    // Getters & Setters
    //------------------------------------------
    
    public QuestRendererTypes uid
    {
        get
        {
            return _questRendererType;
        }
    }
    
    public int freeQuestSlots
    {
        get
        {
            return _freeQuestSlots;
        }
        set
        {
            _freeQuestSlots = value;
        }
    }

    public NotificationManager notificationManager
    {
        get
        {
            return _notificationManager;
        }
    }

    //------------------------------------------
    // Methods
    //------------------------------------------

    public void CompleteLastQuest()
    {
        // Completes the quest only if it is still Started; otherwise nothing happens.
        _lastStartedQuest = _GetStartedQuest();
        if (_lastStartedQuest == null || _lastStartedQuest.state != QuestStates.Started) return;

        _lastStartedQuest.Complete();
    }

    public void BreakLastQuest()
    {
        _lastStartedQuest = _GetStartedQuest();

        if (_lastStartedQuest == null || _lastStartedQuest.state != QuestStates.Started) return;

        _lastStartedQuest.Break();
    }

    /// <summary>
    /// Empty here; subclasses subscribe to the quest events they follow.
    /// </summary>
    public virtual void QuestHandlers(BaseQuest quest, bool addHandlers)
    {

    }

    public virtual bool CanRender()
    {
        // By default a renderer accepts no quest.
        return false;
    }

    public virtual void PlayMoneyChangeEffect(int diff)
    {
    }

    //------------------------------------------
    // Methods : protected
    //------------------------------------------
    protected virtual BaseQuest _GetStartedQuest()
    {
        return     _lastStartedQuest;
    }

    private bool    _handlersWereAdded = false;

    protected void      _Handlers(bool addHandlers)
    {
        // Calls with the current state do nothing, so through this method the dispatcher handler
        // is not added twice or removed when absent.
        if (addHandlers == _handlersWereAdded) return;

        _handlersWereAdded = addHandlers;
        
        _Handlers_Dirty(addHandlers);
    }

    protected virtual void      _Handlers_Dirty(bool addHandlers)
    {
        // Each quest manager raising RegisterQuestRenderer registers or unregisters this renderer,
        // as the event's flag says.
        if (addHandlers) Service.GameService.instance.gameProgress.eventDispatcher[QuestManagerEventTypes.RegisterQuestRenderer] += QuestManagerHandler;
        else Service.GameService.instance.gameProgress.eventDispatcher[QuestManagerEventTypes.RegisterQuestRenderer] -= QuestManagerHandler;
    }

    private void QuestManagerHandler(QuestManagerEventTypes dataType, QuestManager questManager, bool register)
    {
        questManager.RegisterQuestRenderer(this, register);
    }

    protected virtual void OnStartQuest(BaseQuest quest)
    {
        _lastStartedQuest = quest;

        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestStarted, quest);
        }
    }

    protected virtual void OnInboxQuest(BaseQuest quest)
    {
        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestInbox, quest);
        }
    }

    protected virtual void OnCompleteQuest(BaseQuest quest)
    {
        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestCompleted, quest);
        }

        // Raises onCompleteQuest with the quest whether or not notifications are on.
        _DispatchEvent(_onCompleteQuest, new object[] { quest }, "QuestRenderer.OnCompleteQuest");
    }

    protected virtual void OnBreakQuest(BaseQuest quest)
    {
        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestBroken, quest);
        }
    }

    protected virtual void OnTimeoutInboxQuest(BaseQuest quest)
    {
        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestInboxTimeout, quest);
        }
    }

    protected virtual void OnTimeoutQuest(BaseQuest quest)
    {
        // Notofication.
        if (showNotificatons && _notificationManager != null)
        {
            notificationManager.Notify(NotificationTypes.QuestTimeout, quest);
        }
    }

    //------------------------------------------
    // Unity Methods
    //------------------------------------------
    protected override void _Awake()
    {
        base._Awake();

        // Handlers
        _Handlers(true);

        // Notification Manager.
        _notificationManager = GetComponent<NotificationManager>();
    }

    protected override void _Start()
    {
        base._Start();
    }

    protected override void OnDestroy()
    {
        // Removes the dispatcher handler before the object goes away.
        _Handlers(false);
        base.OnDestroy();
    }

    /////////////////////////////////////////////////////////////////////////////////////
    //////////////////////////////// IServiceStageInit //////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////////////

    public virtual void ServiceStageInit()
    {

    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();

        // Notification Manager.
        _notificationManager = GetComponent<NotificationManager>();
    }

    public override void HandlersStageInit()
    {
        base.HandlersStageInit();

        // Also called from _Awake; the flag makes the second call a no-op.
        _Handlers(true);
    }
}
