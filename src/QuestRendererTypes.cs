/// <summary>
/// Quest renderer kinds; None sits mid-list at 9, so the two Additional variants after it hold 10
/// and 11.
/// </summary>
public enum QuestRendererTypes
{
    BaseQuestRenderer,
    NeighbourQuestRenderer,
    AdditionalQuestRenderer,
    RandomQuestRenderer,
    InboxQuestRenderer,
    TriggerQuestRenderer,
    TutorialQuestRenderer,
    AchievementQuestRenderer,
    BasePanelQuestRenderer,
    None,
    
    AdditionalTriggerQuestRenderer,
    AdditionalTutorialQuestRenderer
}
