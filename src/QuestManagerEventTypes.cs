/*
 * Serializable events for registering quest customers and quest renderers.
 */
using System;

[Serializable]
public enum QuestManagerEventTypes
{
    RegisterQuestCustomer,
    RegisterQuestRenderer
}
