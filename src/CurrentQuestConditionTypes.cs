/// <summary>
/// Internal to its assembly; FullCan is its only condition kind.
/// </summary>
internal enum CurrentQuestConditionTypes
{
    FullCan
}
