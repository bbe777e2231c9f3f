/*
 * Achievement quest that counts successful watering actions. While checkBalance is on, Handler is
 * subscribed to the Action category, with no second add when isSignedTarget already reports this
 * quest. Only successful UseTool events whose tool is a Can add one to progress. The binary
 * balance, base event call and UpdateAchievState follow each count.
 */
using UnityEngine;
using Service;

public class WateringAchievQuest : AchievQuest {
	
	public WateringAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
		: base(uid, data, customerType)
	{
	}
	
	/// <summary>
	/// Returns 1 once the waterings reach achievementCounter, 0 until then.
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
			
			if(!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Action, this)) {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] += Handler;
			}
		} else {
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] -= Handler;
		}
	}
	private void Handler(GameEvent gameEvent)
	{
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		if((gameEvent.gameEventThrow == GameEventThrow.ApplyActionSuccessful) && (gameEvent.action.actionType == ActionTypes.UseTool) && (gameEvent.action.toolType == ToolTypes.Can)) {
			achPr.progress ++;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}		
	}
}
