/*
 * Shows a notification object when a lot is added to the shop shelf whose type matches shelfType.
 * It listens for shelves being added to the shop renderer, subscribes to the matching shelf's
 * LotAdded event, and hides the object at setup, either in Start in dev context or in the staged
 * context init.
 */
using UnityEngine;

public class ShopShelfNotificationRenderer : MonoBehaviour,
	IHandlersStageInit, IComponentStageInit {
	public ShelfTypes shelfType;
	public Transform notification;
	
	private ShopShelf _shopShelf;
	private bool _isActive = true;

	private void OnAddLot(NotificationTypes type, object lot) {
		ActivateNotification();
	}

	private void ActivateNotification() {
		if(_isActive) return;
		notification.gameObject.SetActiveRecursively(true);
		_isActive = true;
	}

	private void DeactivateNotification() {
		if(!_isActive) return;
		notification.gameObject.SetActiveRecursively(false);
		_isActive = false;
	}

	/// <summary>
	/// Shelves of other types are ignored; a later matching shelf replaces _shopShelf, and its
	/// manager also gets the handler.
	/// </summary>
	private void AddShelfHandler(ShopShelf shelf) {
		if(shelf.shelfType != shelfType) return;
		_shopShelf = shelf;
		if(null != _shopShelf.notificationManager) {
			_shopShelf.notificationManager[NotificationTypes.LotAdded] += OnAddLot;
		}
	}

	private void Start() {
		InitContext();
		
		if(false == Service.ContextService.dev) return;

		Service.ShopService.instance.shopManager.shopRenderer.onAddShelf += AddShelfHandler;
		
		DeactivateNotification();	
	}

	public void InitContext() {
		_InitContext();
	}

	private void _InitContext() {
		Service.ContextService.instance.AddStage((IHandlersStageInit)this);
		Service.ContextService.instance.AddStage((IComponentStageInit)this);
	}
		
	public void HandlersStageInit() {
		Service.ShopService.instance.shopManager.shopRenderer.onAddShelf += AddShelfHandler;
	}

	public void ComponentStageInit() {
		DeactivateNotification();
	}
}
