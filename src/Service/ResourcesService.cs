/*
 * Singleton that builds one ResourceManager on the first read of resourceManager and returns that
 * same manager on every later read.
 */
using UnityEngine;

namespace Service
{
	public class ResourcesService
	{
	    
		// Resource Storage.	
		private ResourceManager _resourceManager;
    
		// Singleton access.
		private static class Nested
		{
			internal static readonly ResourcesService   __instance = new ResourcesService();
		}
		public static ResourcesService instance {
			get { return Nested.__instance; }
		}		
	
		private ResourcesService() {
		}

		public ResourceManager resourceManager {
			get {
				if (_resourceManager == null) {
					_resourceManager = new ResourceManager();
				}
				return _resourceManager;
			}
		}
	}
}
