/*
 * Achievement quest met when the profile's rounded money box plus the current level's rounded
 * money reach achievementCounter. While balance checking is on, every Level_Money change
 * recomputes that sum into a counter of 1 or 0 and refreshes the quest and achievement record.
 */
using Service;
public class EarnMoneyAchivQuest : AchievQuest {

	public EarnMoneyAchivQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType) {	}

	protected override int _GetBalance() {
		// Example: a money box of 300 and level money of 250 against a counter of 500 gives 550 ≥
		// 500, so 1.
		if (GameService.instance.gameProgress.profile.profileProgress.progressData.moneyBoxRoundInt +
						GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.moneyRoundInt >= _data.achievementCounter) {
			return 1;
		}
		return 0;
	}

	protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) {
		if (addHandlers) {
			if (!data.checkBalance)
				return;
			// Every change of the level's money rechecks the balance; nothing is counted, the total is
			// read again each time.
			GameService.instance.gameProgress.eventDispatcher[DigitalDataTypes.Level_Money] += DigitalDataHandler;
		} else
			GameService.instance.gameProgress.eventDispatcher[DigitalDataTypes.Level_Money] -= DigitalDataHandler;
	}

	private void DigitalDataHandler(DigitalDataTypes dataType, float oldValue, float newValue) {
		if (!_CheckStrickFlow())
			return;
		if (_data.checkBalance) {
			timesToCompleteCounter = _GetBalance();
			OnGameEvent(null);
			UpdateAchievState();
		}
	}
}
