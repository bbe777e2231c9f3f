/*
 * Holds what is needed to rebuild one saved scene object: its prefab name, session uid, transform
 * values, active flag and MementoComponent entries looked up by string key. Through ISerializable,
 * GetObjectData writes each field under the constant names below, and the SerializationInfo
 * constructor reads them back under the same names. On save a Memento is built from a prefab name
 * and uid and then given transform data and components; on load its getters and
 * GetMementoComponent return those values.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Service
{
	[Serializable]
	public class Memento : ISerializable
	{
        // Serializable keys
        private const string STR_PREFAB_NAME = "prefabName";        
        /// <summary>
        /// Each name is written by GetObjectData and read by the deserialization constructor, so
        /// the two must stay identical; renaming one makes data written under the old name fail to
        /// load.
        /// </summary>
        private const string LIST_STR_KEYS = "keys";
        private const string LIST_MEMENTO_COMPONENTS = "components";
        private const string INT32_UID = "_uid";
        private const string VECTOR3_POSITION = "_position";        
        private const string VECTOR3_LOCAL_POSITION = "_localPosition";
        private const string VECTOR3_LOCAL_SCALE = "_localScale";
        private const string QUATERNION_ROTATION = "_rotation";        
        private const string QUATERNION_LOCAL_ROTATION = "_localRotation";
        private const string BOOL_ACTIVE = "_active";

        #region Data
		// Session
		private string _prefabName;
		private int _uid;
		
		// Transform
		private Vector3 _position;
		private Vector3 _localPosition;
		private Vector3 _localScale;
		private Quaternion _rotation;
		private Quaternion _localRotation;
		
		// Activity
		private bool _active;
		
		// Componemts
		private List<string> _keys = new List<string>();
		/// <summary>
		/// Parallel to _keys: the component at index i belongs to the key at index i, and
		/// AddMementoComponent keeps both lists the same length.
		/// </summary>
		private List<MementoComponent> _components = new List<MementoComponent>();
		#endregion
		
		/// <summary>
		/// Used when saving; transform fields and the active flag keep their defaults until
		/// SetTransform runs.
		/// </summary>
		public Memento(string prefabName, int uid) {
			_prefabName = prefabName;
			_uid = uid;
		}

        /// <summary>
        /// Deserialization constructor called by the formatter. SerializationInfo throws if any of
        /// these names is missing, and the as casts yield null lists if a stored value has another
        /// type.
        /// </summary>
        public Memento(SerializationInfo info, StreamingContext context) {
            _prefabName = info.GetString(STR_PREFAB_NAME);
            _keys = info.GetValue(LIST_STR_KEYS, typeof(List<string>)) as List<string>;
            _components = info.GetValue(LIST_MEMENTO_COMPONENTS, typeof(List<MementoComponent>)) as List<MementoComponent>;

            // Session
            _uid = info.GetInt32(INT32_UID);
			
            // Transform
            _position = Vector3Extensions.ToVector3(_position, info.GetValue(VECTOR3_POSITION, typeof(float[])) as float[]);
            // Vectors are stored as float arrays made by ToArray and rebuilt through
            // Vector3Extensions.ToVector3, which receives the field's current default value plus
            // the stored array.
            _localPosition = Vector3Extensions.ToVector3(_localPosition, info.GetValue(VECTOR3_LOCAL_POSITION, typeof(float[])) as float[]);
            _localScale = Vector3Extensions.ToVector3(_localScale, info.GetValue(VECTOR3_LOCAL_SCALE, typeof(float[])) as float[]);
            // Rotations are stored and read back as Quaternion values directly, with no array
            // conversion.
            _rotation = (Quaternion)info.GetValue(QUATERNION_ROTATION, typeof(Quaternion)); 
            _localRotation = (Quaternion)info.GetValue(QUATERNION_LOCAL_ROTATION, typeof(Quaternion));
            		
            // Activity
            _active = info.GetBoolean(BOOL_ACTIVE);
		}
		
		public string prefabName {
			get { return _prefabName; }
		}

		public int uid {
			get { return _uid; }
		}

		public Vector3 position {
			get { return _position; }
		}

		public Vector3 localPosition {
			get { return _localPosition; }
		}

		public Vector3 localScale {
			get { return _localScale; }
		}

		public Quaternion rotation {
			get { return _rotation; }
		}

		public Quaternion localRotation {
			get { return _localRotation; }
		}
    
		public bool active {
			get { return _active; }
		}

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            info.AddValue(STR_PREFAB_NAME, _prefabName);		    
            info.AddValue(LIST_STR_KEYS, _keys);
            info.AddValue(LIST_MEMENTO_COMPONENTS, _components);

		    info.AddValue(INT32_UID, _uid);
            info.AddValue(VECTOR3_POSITION, _position.ToArray());		    
            info.AddValue(VECTOR3_LOCAL_POSITION, _localPosition.ToArray());		    
            info.AddValue(VECTOR3_LOCAL_SCALE, _localScale.ToArray());		    
            info.AddValue(QUATERNION_ROTATION, _rotation);		    
            info.AddValue(QUATERNION_LOCAL_ROTATION, _localRotation);		    		            		    
            info.AddValue(BOOL_ACTIVE, _active);
        }

		/// <summary>
		/// Savable records the transform and activity here on save.
		/// </summary>
		public void SetTransform(Transform transform, bool active) {
			_position = transform.position;
			_localPosition = transform.localPosition;
			_localScale = transform.localScale;
			_rotation = transform.rotation;
			_localRotation = transform.localRotation;
			_active = active;
		}

		/// <summary>
		/// Finds the key's index in _keys and uses that index into _components; an unknown key
		/// returns null.
		/// </summary>
		public MementoComponent GetMementoComponent(string key) {
			int index = _keys.IndexOf(key);
			if (index == -1) {
				return null;
			}
			else {
				return _components[index];
			}
		}

		/// <summary>
		/// A key already present is rejected with false and the first component stays; otherwise
		/// both lists grow together.
		/// </summary>
		public bool AddMementoComponent(string key, MementoComponent component) {
			if (_keys.Contains(key)) {
				return false;
			}
			
			_keys.Add(key);
			_components.Add(component);
			return true;
		}

		/// <summary>
		/// Clears only the component entries; prefab name, uid, transform and active flag are kept.
		/// </summary>
		public void Reset() {
			_keys.Clear();
			_components.Clear();
		}
	}
}
