/// <summary>
/// Eval is true only for the FullCan type, when a Can exists in the scene and its filled amount
/// equals its capacity; every other case is false.
/// </summary>
class CurrentQuestCondition : BaseQuestCondition
{
    public CurrentQuestConditionTypes cqcType;

    public override bool Eval()
    {
        switch (cqcType)
        {
            case CurrentQuestConditionTypes.FullCan:
                var can = UnityEngine.GameObject.FindObjectOfType<Can>();
                if (can != null)
                    return can.filled == can.capacity;
                break;
        }
        return false;
    }
}
