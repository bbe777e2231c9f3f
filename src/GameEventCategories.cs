/// <summary>
/// Fourteen categories of game events, from Plant to COMPLETE_QUEST.
/// </summary>
public enum GameEventCategories
{
    Plant,
    Produce,
    Tool,
    Enemy,
    Earn,
    Upgrade,
    Action,
    Buy,
    Trigger,
    Factory,
    Unlock,
    Task,
    Roof,
    COMPLETE_QUEST
}
