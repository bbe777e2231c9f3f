/*
 * Serializable quest states; Inbox, Started and Completed each follow a Prepare state.
 */
using System;

[Serializable]
public enum QuestStates
{
    PrepareToInbox,
    Inbox,
    PrepareToStart,
    Started,
    PrepareToComplete,
    Completed,
    Break,
    None
}
