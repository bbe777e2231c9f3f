/*
 * Achievement quest tracking a running net count of plantings. Handler listens to Action events
 * while checkBalance is on. A successful seed use adds one, and a successful gather subtracts one
 * but never goes below zero. After each of these the balance is recomputed, so it can return to 0
 * once plants are gathered.
 */
using UnityEngine;
using Service;

public class SimultaneousPlantsAchievQuest : AchievQuest {

	public SimultaneousPlantsAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
		// Progress starts from zero for every new instance.
		achPr.progress = 0;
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

			if(!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Action, this)) {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] += Handler;
			}
		} else {
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] -= Handler;
		}
	}
	/// <summary>
	/// With a counter of 3, the sequence plant, plant, gather, plant, plant gives 1, 2, 1, 2, 3,
	/// and the balance becomes 1.
	/// </summary>
	private void Handler(GameEvent gameEvent)
	{
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		if((gameEvent.gameEventThrow == GameEventThrow.ApplyActionSuccessful) && (gameEvent.action.actionType == ActionTypes.UseTool) && (gameEvent.action.toolType == ToolTypes.Seed)) {
			achPr.progress ++;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}		
		if((gameEvent.gameEventThrow == GameEventThrow.ApplyActionSuccessful) && (gameEvent.action.actionType == ActionTypes.GatherFruit)) {
			if(achPr.progress > 0) {
				achPr.progress --;
			}
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}		
	}
}
