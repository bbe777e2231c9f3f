/// <summary>
/// Counts successful RepinFruitReady events, adding each event's count when its fruits match the
/// first product component. Under strictSequence, a non-matching event resets progress to zero and
/// passes to the base; otherwise it is ignored.
/// </summary>
public class GatherFruitQuest : BaseQuest
{
    public GatherFruitQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        if (gameEvent.gameEventThrow != GameEventThrow.ApplyActionSuccessful) return;
        if (gameEvent.gameEventType != GameEventTypes.RepinFruitReady) return;
        
        if (BaseQuest.SCheckFruits(_data.productComponents[0], gameEvent.components) == false)
        {
            if (_data.strictSequence)
            {
                _timesToCompleteCounter = 0;
                base.OnGameEvent(gameEvent);
            }
            return;
        }
        
        timesToCompleteCounter += gameEvent.count;
        base.OnGameEvent(gameEvent);
    }
}
