/// <summary>
/// Counts successful GatherFruit actions done with the basket tool. The fruit must match the first
/// product component, taken from the random components when randomQuest is set. A mismatch resets
/// the counter under strictSequence. A match whose basket is missing or filled below filledAmount
/// is passed to the base without progress.
/// </summary>
public class FillBasketQuest : BaseQuest
{
    public FillBasketQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        if (gameEvent.gameEventThrow != GameEventThrow.ApplyActionSuccessful) return;
        if (gameEvent.action.actionType != Service.ActionTypes.GatherFruit) return;
        if (gameEvent.action.toolType != Service.ToolTypes.Basket) return;

        var productComponents = _data.randomQuest ? _data.randomQuestProductComponents : _data.productComponents;
        
        if (BaseQuest.SCheckFruits(productComponents[0], gameEvent.components) == false)
        {
            if (_data.strictSequence)
            {
                _timesToCompleteCounter = 0;
                base.OnGameEvent(gameEvent);
            }
            return;
        }
        
        Tool tool = gameEvent.tool;
        if (tool == null || tool.toolType != Service.ToolTypes.Basket || tool.filled < data.filledAmount)
        {
            base.OnGameEvent(gameEvent);
            return;
        }
        
        timesToCompleteCounter++;
        base.OnGameEvent(gameEvent);
    }
}
