/*
 * Maps resource types to prefabs and instantiates them. Each ResourceDescriptor resolves its
 * prefab lazily: a linked object supplies the name, otherwise the name is loaded from Resources,
 * and a failed load sets the error flag. ResourceManager indexes the descriptor list by type on
 * the first lookup. Every LoadFromResources overload ends in Object.Instantiate of the resolved
 * prefab; the type-based paths return null when the type is unknown or its descriptor failed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ResourceDescriptor
{
	public string _prefabName;
	public ResourceTypes _resourceType;
	public UnityEngine.Object _prefabLink = null;
	
	private bool _error = false;
	private bool _inited = false;

	/// <summary>
	/// While in error, _inited stays false, so each read here retries the load. prefabName and
	/// prefabLink check _error first and return null without retrying.
	/// </summary>
	public bool error {
		get {
			if (!_inited) {
				_InitPrefab();
			}
			return _error;
		}
	}
	
	public ResourceTypes uid {
		get {
			return _resourceType;
		}
		set {
			_resourceType = value;
		}
	}

	public string prefabName {
		get {
			if (_error) {
				return null;
			}
			
			if (!_inited) {
				_InitPrefab();
			}

			return _prefabName;
		}
		set {
			_prefabName = value;
		}
	}

	public UnityEngine.Object prefabLink {
		get {
			if (_error) {
				return null;
			}
				
			if (!_inited) {
				_InitPrefab();
			}
			return _prefabLink;
		}
		set {
			_prefabLink = value;
		}
	}

	/// <summary>
	/// With neither a link nor a name, nothing is loaded and no error is set. The descriptor then
	/// counts as initialised with a null link.
	/// </summary>
	private void _InitPrefab()
	{
		if (_prefabLink != null) {
			_prefabName = _prefabLink.name;
		} else if (!string.IsNullOrEmpty(_prefabName)) {
			try
			{
			_prefabLink = Resources.Load(_prefabName);
			_error = _prefabLink == null;
			}
			catch (Exception) 
			{
				_error = true;
			}
		}
		
		if (!_error) {
			_inited = true;
		}
	}
}

public class ResourceManager : IResourceManager
{
	public List<ResourceDescriptor> _resourceDescriptors = null;

	private Dictionary<ResourceTypes, ResourceDescriptor> _cachedResources = null;

	/// <summary>
	/// The setter drops the cache so the next lookup rebuilds it. Items added to the returned list
	/// in place after the first lookup do not reach the cache.
	/// </summary>
	public List<ResourceDescriptor> resourceDescrptors {
		get {
			if (_resourceDescriptors == null) {
				_resourceDescriptors = new List<ResourceDescriptor>();
			}
			return _resourceDescriptors;
		}
		set {
			_resourceDescriptors = value;
			_cachedResources = null;
		}
	}
	
	private Dictionary<ResourceTypes, ResourceDescriptor> cachedResources {
		get {
			if (_cachedResources == null) {
				_cachedResources = _InitCache(resourceDescrptors);
			}
			
			return _cachedResources;
		}
	}

	/// <summary>
	/// Loads by path and returns a new instance, not the loaded prefab itself.
	/// </summary>
	public UnityEngine.Object LoadFromResources(string prefabName)
	{
		return LoadFromResources(Resources.Load(prefabName));
	}
	
	public UnityEngine.Object LoadFromResources(UnityEngine.Object obj)
	{
		return UnityEngine.Object.Instantiate(obj);
	}
	
	public UnityEngine.Object LoadFromResources(ResourceTypes resourceType)
	{
		ResourceDescriptor descriptor = null;
		
		if (!cachedResources.TryGetValue(resourceType, out descriptor)) {
			return null;
		}
		
		return LoadFromResources(descriptor);
	}
	
	public UnityEngine.Object LoadFromResources(ResourceDescriptor descriptor)
	{
		if (descriptor.error) {
			return null;
		}
		
		return LoadFromResources(descriptor.prefabLink);
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated uid, so each resource type may appear only once in the
	/// list.
	/// </summary>
	private Dictionary<ResourceTypes, ResourceDescriptor> _InitCache(List<ResourceDescriptor> cachingData)
	{
		Dictionary<ResourceTypes, ResourceDescriptor> result = new Dictionary<ResourceTypes, ResourceDescriptor>(cachingData.Count);
		
		foreach (ResourceDescriptor descriptor in cachingData) {
			result.Add(descriptor.uid, descriptor);
		}
		
		return result;
	}
}
