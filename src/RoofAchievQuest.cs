/*
 * Achievement quest counting Roof events that match one roof type. Handler is subscribed to the
 * Roof category while checkBalance is on, and the add is guarded by isSignedTarget. Each match
 * adds one to progress, and the balance, base handler and achievement state follow. Subclasses
 * choose the roof in their constructors.
 */
using UnityEngine;
using Service;

public class RoofAchievQuest : AchievQuest {
	protected RoofTypes currentRoof;

	public RoofAchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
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

			if(!GameService.instance.gameProgress.eventDispatcher.isSignedTarget(GameEventCategories.Roof, this)) {
				GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Roof] += Handler;
			}
		} else {
			GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Roof] -= Handler;
		}
	}
	private void Handler(GameEvent gameEvent)
	{
		if(!_CheckStrickFlow() || !data.checkBalance) {
			return;
		}
		// The event's count field carries the roof, compared against the enum's integer value.
		if(((int)currentRoof == gameEvent.count)) {
			achPr.progress++;
			timesToCompleteCounter = _GetBalance();
			base.OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
