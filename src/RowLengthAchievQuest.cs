/*
 * Achievement quest that tracks a length reported by task events. While checkBalance is on,
 * Handler listens to the Task category. On each AddTask event, progress is overwritten with the
 * event's count rather than incremented, so it reflects the latest value and can fall. The balance
 * and achievement state are then refreshed.
 */
using UnityEngine;
using Service;

public class RowLengthAchievQuest : AchievQuest {

	public RowLengthAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}

	/// <summary>
	/// Example: a counter of 6 is met when an AddTask event reports 6 or more.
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

			if(!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Task, this)) {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Task] += Handler;
			}
		} else {
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Task] -= Handler;
		}
	}
	private void Handler(GameEvent gameEvent)
	{
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		if(gameEvent.gameEventType == GameEventTypes.AddTask) {
			achPr.progress = gameEvent.count;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
