/*
 * Counts produced items of one product type whose components match the configured list, adding
 * each event's count.
 */
using UnityEngine;

public class ProduceQuest : BaseQuest
{
    public ProduceQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {

    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        // Type and component-count checks run before the strict-flow check. The component lists
        // must be equally long before SCheckComponents compares them.
        if (gameEvent.productType != _data.productType) return;
        if (gameEvent.components.Length != _data.productComponents.Length) return;
        
        if (_CheckStrickFlow() == false) return;

        
        if (BaseQuest.SCheckComponents(_data.productComponents, gameEvent.components) == false) return;

        timesToCompleteCounter += gameEvent.count;
        base.OnGameEvent(gameEvent);
    }
}
