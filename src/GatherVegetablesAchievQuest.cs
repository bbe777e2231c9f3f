/*
 * Achievement quest that counts gathers of Vegetable-family plants. When checkBalance is on, it
 * subscribes Handler to Plant events, skipping the add if this quest is already signed. Each
 * RepinFruitReady event whose fruit type belongs to the Vegetable family adds one to progress.
 * timesToCompleteCounter then takes the binary balance, and the base handler and UpdateAchievState
 * follow.
 */
using UnityEngine;
using Service;

public class GatherVegetablesAchievQuest : AchievQuest {

	public GatherVegetablesAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}

	/// <summary>
	/// 1 when progress has reached achievementCounter, 0 before that.
	/// </summary>
	protected override int _GetBalance() {
		if(achPr.progress >= _data.achievementCounter) {
			return 1;
		} else {
			return 0;
		}
	}

	protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) {
		if(addHandlers) {
			if(!data.checkBalance) {
				return;
			}

			if(!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Plant, this)) {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Plant] += Handler;
			}
		} else {
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Plant] -= Handler;
		}
	}
	private void Handler(GameEvent gameEvent)
	{
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		FruitFamilyTypes fruitFamily = GameService.instance.fruitSettingsManager.GetFamily(gameEvent.targetFruitType);
		if((gameEvent.gameEventType == GameEventTypes.RepinFruitReady) && (fruitFamily == FruitFamilyTypes.Vegetable)) {
			achPr.progress ++;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
