/*
 * Builds content under a parent Transform from a descriptor, returning a bool.
 */
using UnityEngine;

public interface IContextBuilder
{
    bool Build(IContextDescriptor descriptor, Transform parent);
}
