/*
 * Stores one component's saved state as two pairs of parallel lists: field names with plain
 * values, and link field names with uids of other saved objects, which are turned into live
 * objects through SceneService only when read.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;

namespace Service
{
	[Serializable]
	public class MementoComponent
	{
		private List<string> _fieldNames;
		private List<object> _fieldValues;
		
		private List<string> _linkFieldNames;
		private List<int> _linkUids;

		public MementoComponent() {
			_Init();
		}

		public void AddField(string fieldName, object fieldValue) {
			_fieldNames.Add(fieldName);
			_fieldValues.Add(fieldValue);
		}

		/// <summary>
		/// Uses the first matching name; an unknown name gives default(T), and a stored value of
		/// another type makes the cast throw.
		/// </summary>
		public T GetFieldValue<T>(string fieldName) {
			int index = _fieldNames.IndexOf(fieldName);
			if (index != -1) {
				return (T)_fieldValues[index];
			}
			else {
				return default(T);
			}
		}

        /// <summary>
        /// The uid is resolved through SceneService's repository, so the linked object must be
        /// registered there at read time; an unknown link name gives null.
        /// </summary>
        public T GetLinkFieldValue<T>(string linkFieldName) where T:Component {
            int index = _linkFieldNames.IndexOf(linkFieldName);
            if (index != -1) {
                return SceneService.instance.ResolveLink<T>(_linkUids[index]);
            }
            else {
                return null;
            }
        }

		public GameObject GetLinkFieldValue(string linkFieldName) {
			int index = _linkFieldNames.IndexOf(linkFieldName);
			if (index != -1) {
				return SceneService.instance.ResolveLink(_linkUids[index]);
			}
			else {
				return null;
			}
		}
		
		public void AddLink(string fieldName, int uid) {
			_linkFieldNames.Add(fieldName);
			_linkUids.Add(uid);			
		}

		private void _Init() {
			_fieldNames = new List<string>();
			_fieldValues = new List<object>();
			
			_linkFieldNames = new List<string>();
			_linkUids = new List<int>();
		}
	}
}
