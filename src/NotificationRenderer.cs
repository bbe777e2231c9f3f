/*
 * Shows a notification object when the quest renderer's notification manager raises QuestStarted,
 * and hides it during setup. Setup runs either directly in Start, only in dev context, or through
 * the staged context init: the link stage caches the renderer, the handlers stage subscribes, and
 * the component stage hides the object.
 */
using UnityEngine;

public class NotificationRenderer : MonoBehaviour,
	ILinkStageInit, IHandlersStageInit, IComponentStageInit {
	public Transform notification;	
	
	protected QuestRenderer _questRenderer;
	
	/// <summary>
	/// Starts true so the first DeactivateNotification really hides the object; both toggles do
	/// nothing when the state already matches.
	/// </summary>
	private bool _isActive = true;

	public virtual QuestRenderer questRenderer {
		get {
			return Service.QuestsService.instance.baseQuestRenderer;
		}
	}
	
	private void OnQuestStarted(NotificationTypes type, object quest) {
		ActivateNotification();
	}

	public void ActivateNotification() {
		if(_isActive) return;
		notification.gameObject.SetActiveRecursively(true);
		_isActive = true;
	}
	
	public void DeactivateNotification() {
		if(!_isActive) return;
		notification.gameObject.SetActiveRecursively(false);
		_isActive = false;
	}

	private void Start() {
		if(false == Service.ContextService.dev) return;

		_questRenderer = questRenderer;
		// With notifications turned off, nothing subscribes and the object stays visible.
		if(false == questRenderer.showNotificatons) return;
		if(null != questRenderer.notificationManager) {
			questRenderer.notificationManager[NotificationTypes.QuestStarted] += OnQuestStarted;
		}
		DeactivateNotification();	
	}
	
	public void InitContext() {
		_InitContext();
	}

	private void _InitContext() {
		Service.ContextService.instance.AddStage((ILinkStageInit)this);
		Service.ContextService.instance.AddStage((IHandlersStageInit)this);
		Service.ContextService.instance.AddStage((IComponentStageInit)this);
	}

	public void LinkStageInit() {
		_questRenderer = questRenderer;
	}
		
	public void HandlersStageInit() {
		if(false == questRenderer.showNotificatons) return;
		
		if(null != questRenderer.notificationManager) {
			questRenderer.notificationManager[NotificationTypes.QuestStarted] += OnQuestStarted;
		}
	}

	public void ComponentStageInit() {
		DeactivateNotification();
	}
}
