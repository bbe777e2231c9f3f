/*
 * Shows one factory input slot: an icon for its product or fruit, and a label with the room left
 * that is replaced by a checked full box while the slot is full or the factory is working. Init
 * subscribes to the slot's data changes and to the factory's working changes; a working change
 * re-runs the count display because isWorking decides what it shows.
 */
using System;
using UnityEngine;

using Service;

public class RecipeFactorySlotView : MonoBehaviour
{
	public UICheckbox cbFull;
	public UILabel labelStatistic;
	public UISprite spriteIcon;

	private RecipeFactorySlot _slot = null;
	private Transform _cachedTransform = null;

	public Transform cachedTransform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	public void Init(RecipeFactorySlot slot)
	{
		_slot = slot;
		slot.onUpdateData += UpdateSlotDataHandler;
		// Needs slot.factory, which RecipeFactory sets before calling Init.
		slot.factory.onFactoryWorking += FactoryWorkingHandler;
		_SetupIcon(slot);
		_SetupStatistic(slot);
	}

	private void FactoryWorkingHandler (bool isWorking)
	{
		UpdateSlotDataHandler(SlotDataTypes.Count, _slot);
	}

	private void UpdateSlotDataHandler(SlotDataTypes dataType, RecipeFactorySlot slot)
	{
		switch (dataType) {
		case SlotDataTypes.Count:
			_SetupStatistic(slot);
			break;
		case SlotDataTypes.Fruit:
			_SetupIcon(slot);
			break;
		}
	}

	private void _SetupStatistic(RecipeFactorySlot slot)
	{
		// With capacity 10 and count 7 the label shows 3; a full slot or a running factory hides
		// it.
		if (slot.count == slot.capacity ||
			slot.factory.isWorking) {
			labelStatistic.enabled = false;
			if (cbFull != null) {
				cbFull.isChecked = true;
			}
		}
		else if (!slot.factory.isWorking) {
			if (cbFull != null) {
				cbFull.isChecked = false;
			}
			labelStatistic.enabled = true;
			labelStatistic.text = (slot.capacity - slot.count).ToString();			
		}
	}

	private void _SetupIcon(RecipeFactorySlot slot)
	{
		FruitSettingsManager fsm = Service.GameService.instance.fruitSettingsManager;
		UIAtlas atlas = null;
		string spriteName = null;
		if (fsm != null) {
			// Simple fruit slots use the fruit's settings and the others use the product's; if a
			// lookup fails, the current sprite stays.
			if (slot.product != ProductTypes.SimpleFruit) {
				ProductSettings ps = fsm.GetSettings(slot.product);
				if (ps != null) {
					atlas = ps.factorySettings.atlas;
					spriteName = ps.factorySettings.spriteName;
				}
			}
			else {
				FruitSettings fs = fsm.GetSettings(slot.fruit);
				if (fs != null) {
					atlas = fs.factorySettings.atlas;
					spriteName = fs.factorySettings.spriteName;
				}
			}
		}

		if (atlas != null && spriteName != null) {
			spriteIcon.atlas = atlas;
			spriteIcon.spriteName = spriteName;
		}
	}
}
