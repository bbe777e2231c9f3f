/*
 * Counts upgrade events whose lot SoftEquals the quest lot, adding each event's count after the
 * strict-flow check.
 */
using UnityEngine;

public class UpgradeQuest : BaseQuest
{
    public UpgradeQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        if( ! gameEvent.lot.SoftEquals(_data.lot)) return;
        
        timesToCompleteCounter += gameEvent.count;
        base.OnGameEvent(gameEvent);
    }
}
