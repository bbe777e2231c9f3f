/*
 * Diary window that pauses the game once it is shown and resumes it as it starts to close,
 * clearing a new-quest notification on both open and close. After a level loads, the next open
 * passes a pending first-click flag to the game service and then clears its own copy. It
 * subscribes to quest-completion events on init and unsubscribes on destroy.
 */
using Service;

using UnityEngine;


public class GuiDiaryManager : GuiWindowManagerGOActive {

    public BaseQuestRenderer        renderer;

    public NotificationRenderer     newQuestNotificationRenderer;

    private bool                    waitingFirstClick;

	public GuiDiaryManager() : base() {
	}

	public override UITypes uiType {
		get { return UITypes.Diary; }
	}

	protected override void _CustomOpenBeforeShow() {

        if (newQuestNotificationRenderer != null)
            newQuestNotificationRenderer.DeactivateNotification();
	}

	protected override void _CustomCloseBeforeHide() {
		GameService.Play();

        if (newQuestNotificationRenderer != null)
            newQuestNotificationRenderer.DeactivateNotification();
	}

	protected override void _CustomOpenAfterShow() {
        
		GameService.Pause();

        // The OR keeps a flag already set on the service, so this window can set that flag but
        // never clears it.
        GameService.instance.waitingFirstClick = this.waitingFirstClick || GameService.instance.waitingFirstClick;

        this.waitingFirstClick = false;

        if (renderer != null)
            renderer.RepositionTable();
	}

    protected override void _Init() {
		GuiService.instance.guiManager.guiDiaryManager = this;
        OnProfileChanged();

        GameService.instance.gameProgress.eventDispatcher[GameEventCategories.COMPLETE_QUEST]
            += OnGameEvent;
	}

    void OnLevelWasLoaded()
    {
        // Set on every level load and consumed by the next open, so only the first open after a
        // load passes it on.
        this.waitingFirstClick = true;
    }

    void OnGameEvent(GameEvent gameEvent)
    {

    }

    void OnProfileChanged()
    {
    }

    void OnDestroy()
    {
        // This must mirror the subscription in _Init, so the dispatcher keeps no handler pointing
        // at a destroyed window.
        GameService.instance.gameProgress.eventDispatcher[GameEventCategories.COMPLETE_QUEST]
            -= OnGameEvent;
    }
}
