/*
 * Serializable logic operators, Not, Or and And, for combining quest conditions.
 */
using System;

[Serializable]
public enum QuestConditionOperations
{
    Not,
    Or,
    And
}
