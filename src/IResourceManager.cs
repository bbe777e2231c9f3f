/*
 * Loads a Unity object from resources, keyed by prefab name, an existing object, a resource type
 * or a descriptor.
 */
using System;
using UnityEngine;

public interface IResourceManager
{
    UnityEngine.Object LoadFromResources(String prefabName);
    UnityEngine.Object LoadFromResources(UnityEngine.Object obj);
    UnityEngine.Object LoadFromResources(ResourceTypes resourceType);
    UnityEngine.Object LoadFromResources(ResourceDescriptor descriptor);
}
