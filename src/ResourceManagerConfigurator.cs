/*
 * Hands the inspector-assigned resource descriptor list to the resource manager in Awake, creating
 * an empty list first if none was assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManagerConfigurator : MonoBehaviour
{
    public List<ResourceDescriptor> _resourceDescriptors;
    public List<ResourceDescriptor> resourceDescrptors
    {
        get
        {
            if (_resourceDescriptors == null)
            {
                _resourceDescriptors = new List<ResourceDescriptor>();
            }
            return _resourceDescriptors;
        }
    }

    void Awake()
    {
        Service.ResourcesService.instance.resourceManager.resourceDescrptors = resourceDescrptors;
    }
}
