/*
 * Serializable walk direction; Forward is zero and so the default.
 */
using System;

[Serializable]
public enum WalkModeDirection
{
    Forward, Backward
}
