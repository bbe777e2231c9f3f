/*
 * Achievement quest that counts gathers of Fruit-family plants. Handler is subscribed to Plant
 * events only when checkBalance is on, and the add is skipped if the dispatcher already lists this
 * quest for that category. Removal runs whatever checkBalance says. Each RepinFruitReady event
 * whose fruit type maps to the Fruit family raises progress by one, then refreshes the counter and
 * achievement state.
 */
using UnityEngine;
using Service;

public class GatherFruitAchievQuest : AchievQuest {

	public GatherFruitAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}

	/// <summary>
	/// Binary result: 1 once progress reaches achievementCounter, else 0; with a counter of 10,
	/// progress 9 gives 0 and progress 10 gives 1.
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
	private void Handler(GameEvent gameEvent) {
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		FruitFamilyTypes fruitFamily = GameService.instance.fruitSettingsManager.GetFamily(gameEvent.targetFruitType);
		if((gameEvent.gameEventType == GameEventTypes.RepinFruitReady) && (fruitFamily == FruitFamilyTypes.Fruit)) {
			achPr.progress ++;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
