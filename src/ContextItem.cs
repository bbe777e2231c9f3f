/*
 * Unity component that holds a serialized tag name and a list of name/value attributes. Both are
 * hidden from the inspector but saved with the object. The properties return the fields directly,
 * so callers share the stored list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Context/ContextItem")]
public class ContextItem : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private string _tagName;

    [HideInInspector]
    [SerializeField]
    private List<ContextItemAttribute> _attrs = new List<ContextItemAttribute>();

    public string tagName
    {
        get
        {
            return _tagName;
        }

        set
        {
            _tagName = value;
        }
    }

    public List<ContextItemAttribute> attrs
    {
        get
        {
            return _attrs;
        }

        set
        {
            _attrs = value;
        }
    }
}
