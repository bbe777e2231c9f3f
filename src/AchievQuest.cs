/*
 * Ties each achievement quest to the stored progress record for its achievementType. If that
 * record is already completed, the quest completes at once; otherwise balance checking is turned
 * on. Before start, the subclass's _GetBalance result becomes the completion counter. After
 * events, UpdateAchievState marks the record completed and stops checking once the quest is
 * finished or broken.
 */
using UnityEngine;
using Service;
public class AchievQuest : BaseQuest {

    protected AchievementProgress achPr;
    public AchievQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType) {
        achPr = GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress.achievements[data.achievementType];
        if (achPr.completed) {
            ForceComplete();
            return;
        }
        data.checkBalance = true;
    }


    protected virtual int _GetBalance() {
        return 0;
    }

    public override void _CustomPrepareToStart() {
        if (!_CheckStrickFlow())
            return;
        if (_data.checkBalance)
            timesToCompleteCounter = _GetBalance();
        // A balance of 1 for an achievement already in the profile's earned list completes the
        // quest without starting it.
        if (timesToCompleteCounter == 1 && GameService.instance.gameProgress.profile.profileProgress.progressData._achievements.Contains(data.achievementType)) {
            _state = QuestStates.Completed;
            return;
        }
        base._CustomPrepareToStart();
    }


    protected void UpdateAchievState() {
        if (state == QuestStates.Completed ||
            state == QuestStates.PrepareToComplete ||
            state == QuestStates.Break) {

            achPr.completed = true;
            data.checkBalance = false;
        }
    }


}
