/*
 * Achievement quest that counts flower-family fruits reaching RepinFruitReady. A Plant handler is
 * attached once while balance checking is on. It adds one to the stored progress per matching
 * event and sets the counter to 1 once progress reaches achievementCounter.
 */
using Service;
public class GatherFlowersAchievQuest : AchievQuest {

	public GatherFlowersAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType) {	}

	protected override int _GetBalance() {
		if (achPr.progress >= _data.achievementCounter) {
			return 1;
		}
		return 0;
	}

	protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) {
		if (addHandlers) {
			if (!data.checkBalance)
				return;
			if (!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Plant, this))
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Plant] += Handler;
		} else
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Plant] -= Handler;
	}

	private void Handler(GameEvent gameEvent) {
		if (!_CheckStrickFlow() || !data.checkBalance) 
			return;
		// Events of another type or another fruit family leave progress and the counter unchanged.
		FruitFamilyTypes ft = GameService.instance.fruitSettingsManager.GetFamily( gameEvent.targetFruitType);
		if(gameEvent.gameEventType==GameEventTypes.RepinFruitReady && ft == FruitFamilyTypes.Flower) {
			achPr.progress++;
			timesToCompleteCounter = _GetBalance();
			OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
