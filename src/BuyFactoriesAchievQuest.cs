/*
 * Achievement quest that counts bought lots whose object type is ShelfTypes.Factories. While
 * balance checking is on, a Buy event handler is attached unless the dispatcher already reports
 * this quest as signed for Buy. Each such purchase adds one to the stored progress. The counter
 * becomes 1 once progress reaches achievementCounter, and then the quest and record are refreshed.
 */
using Service;
public class BuyFactoriesAchievQuest : AchievQuest {

	public BuyFactoriesAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType) {	}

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
			if (!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Buy, this))
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Buy] += Handler;
		} else
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Buy] -= Handler;
	}

	private void Handler(GameEvent gameEvent) {
		if (!_CheckStrickFlow() || !data.checkBalance) 
			return;
		if(gameEvent.lot.objectType == ShelfTypes.Factories) {
			achPr.progress++;
			timesToCompleteCounter = _GetBalance();
			OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
