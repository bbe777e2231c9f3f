/*
 * Serializable resource kinds; None is the only value.
 */
using System;

[Serializable]
public enum ResourceTypes
{
    None,
}
