/// <summary>
/// Counts events whose type and throw both match the configured ones, adding each event's count
/// after the strict-flow check.
/// </summary>
public class TriggerQuest : BaseQuest
{
    public TriggerQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (data.gameEventType != gameEvent.gameEventType) return;
        if (data.gameEventThrow != gameEvent.gameEventThrow) return;
        
        if (_CheckStrickFlow() == false) return;

        timesToCompleteCounter += gameEvent.count;
        base.OnGameEvent(gameEvent);
    }
}
