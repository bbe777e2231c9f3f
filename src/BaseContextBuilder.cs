/*
 * Default context builder: it builds nothing and returns false for any descriptor.
 */
using UnityEngine;

public class BaseContextBuilder : IContextBuilder
{
    public virtual bool Build(IContextDescriptor descriptor, Transform parent)
    {
        return false;
    }
}
