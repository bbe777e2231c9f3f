/*
 * Mirrors the level's plant-count statistic as progress. The handler is combined into the
 * dispatcher's delegate for Statistic_PlantsCount on add and removed on remove. Progress is set to
 * the absolute count, not incremented.
 */
using UnityEngine;

public class PlantsCounterQuest : BaseQuest
{
    public PlantsCounterQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        if (addHandlers)
        {
            var ge = Service.GameService.instance.gameProgress.eventDispatcher;
            var d = ge[Service.DigitalDataTypes.Statistic_PlantsCount];
            ge[Service.DigitalDataTypes.Statistic_PlantsCount] = d + DigitalDataHandler;
        }
        else
        {
            var ge = Service.GameService.instance.gameProgress.eventDispatcher;
            var d = ge[Service.DigitalDataTypes.Statistic_PlantsCount];
            ge[Service.DigitalDataTypes.Statistic_PlantsCount] = d - DigitalDataHandler;
        }
    }
    
    public override void _CustomPrepareToStart()
    {
        if(_CheckStrickFlow() == false) return;

        // The current count is used at start, so plants placed earlier count at once.
        timesToCompleteCounter = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.plantsCount;
        
        base._CustomPrepareToStart();
    }
    
    void DigitalDataHandler(Service.DigitalDataTypes dataType, float oldValue, float newValue)
    {
        if (_CheckStrickFlow() == false) return;

        // The new statistic value replaces progress, rounded. A count of 6.6 becomes 7, and a
        // falling count lowers progress.
        timesToCompleteCounter = Mathf.RoundToInt(newValue);
        OnGameEvent(null);
    }
}
