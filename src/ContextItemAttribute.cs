/*
 * Serializable name/value pair. The copy constructor copies both strings into a new instance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ContextItemAttribute
{
    public string attrName;

    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string attrValue = string.Empty;

    public ContextItemAttribute()
    {
    }

    public ContextItemAttribute(ContextItemAttribute attr)
    {
        attrName = attr.attrName;
        attrValue = attr.attrValue;
    }
}
