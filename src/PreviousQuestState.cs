/// <summary>
/// Four points around a quest's start and finish, before or after each.
/// </summary>
public enum PreviousQuestState
{
    AfterStart, AfterFinish, BeforeStart, BeforeFinish
}
