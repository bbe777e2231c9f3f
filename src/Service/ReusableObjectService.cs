/*
 * Singleton cache of ObjectRecycler instances keyed by Resources path.
 */
using UnityEngine;
using System.Collections.Generic;  
using Util;

namespace Service
{
	public sealed class ReusableObjectService
	{
        private Dictionary<string, ObjectRecycler> _recyclerRepo = new Dictionary<string, ObjectRecycler>();

		// Singleton access.
		private static class Nested
		{
			internal static readonly ReusableObjectService   __instance = new ReusableObjectService();
		}
		public static ReusableObjectService instance {
			get { return Nested.__instance; }
		}		

		private ReusableObjectService() {
		}
		
		/// <summary>
		/// On the first request for a key the prefab is loaded with Resources.Load and wrapped in a
		/// new recycler; later requests for that key get the same recycler.
		/// </summary>
		public ObjectRecycler this[string key] {
            get {
                if (!_recyclerRepo.ContainsKey(key)) {
                    _recyclerRepo.Add(key, new ObjectRecycler(Resources.Load(key) as GameObject, 1));
                }
                return _recyclerRepo[key];
            }
        }
        
        /// <summary>
        /// Swaps in an empty dictionary, so each key loads its prefab again on next use.
        /// </summary>
        public void Reset() {
            _recyclerRepo = new Dictionary<string, ObjectRecycler>();
        }
    }
}
