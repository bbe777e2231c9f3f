/*
 * Ranks level awards from Gold at 0 down to None at 3.
 */
using UnityEngine;

namespace Service
{
    public enum LevelCompletedAwards
    {
        Gold,
        Silver,
        Bronze,
        None
    }
}
