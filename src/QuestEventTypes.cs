/*
 * Serializable quest events: add, inbox, start, complete, two timeouts and break.
 */
using System;

[Serializable]
public enum QuestEventTypes
{
    AddQuest,
    InboxQuest,
    StartQuest,
    CompleteQuest,
    TimeoutInboxQuest,
    TimeoutQuest,
    BreakQuest
}
