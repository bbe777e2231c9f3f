/// <summary>
/// Completes when the base quest customer reports that all its quests are done and the level
/// statistic dryingYellow is false. Handlers attach to and detach from onAllQuestsCompleted. After
/// the strict-flow check, a false statistic sets the counter straight to timesToComplete.
/// OnGameEvent(null) then runs the base evaluation in either case.
/// </summary>
public class DryingYellowQuest : BaseQuest
{
    public DryingYellowQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        if (addHandlers)
        {
            Service.QuestsService.instance.baseQuestCustomer.onAllQuestsCompleted += OnAllQuestsCompleted;
        }
        else
        {
            Service.QuestsService.instance.baseQuestCustomer.onAllQuestsCompleted -= OnAllQuestsCompleted;
        }
    }

    void OnAllQuestsCompleted()
    {
        if (_CheckStrickFlow() == false) return;

        if (Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.dryingYellow == false)
        {
            timesToCompleteCounter = data.timesToComplete;
        }

        OnGameEvent(null);
    }
}
