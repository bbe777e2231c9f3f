/*
 * Achievement quest for gathering the same fruit type several times in a row. Handler listens to
 * Plant events while checkBalance is on, and currentFruitType remembers the type of the latest
 * RepinFruitReady event. A matching type extends the run; a new type restarts it at one. After
 * each such event the balance and achievement state are refreshed.
 */
using UnityEngine;
using Service;

public class GatherSameRowAchievQuest : AchievQuest {
	/// <summary>
	/// Starts as None, so the first gather always starts a new run.
	/// </summary>
	private FruitTypes currentFruitType = Service.FruitTypes.None;

	public GatherSameRowAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}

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
		if(gameEvent.gameEventType == GameEventTypes.RepinFruitReady) {
			// With types A, A, B the progress goes 1, 2, then back to 1.
			if(gameEvent.targetFruitType == currentFruitType) {
				achPr.progress ++;
			} else {
				currentFruitType = gameEvent.targetFruitType;
				achPr.progress = 1;
			}
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
