// Stand-in of the Unity engine (UnityEngine): Object, the base of every engine object, with Unity's null, Instantiate, Destroy and the Find calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextId;
		private int _id = ++_nextId;
		private string _name = "";
		internal bool _destroyed;

		public string name
		{
			get { return _GetName(); }
			set { _SetName(value); }
		}

		internal virtual string _GetName()
		{
			return _name;
		}

		internal virtual void _SetName(string value)
		{
			_name = value;
		}

		/// <summary>
		/// False once destroyed: Unity's null.
		/// </summary>
		internal virtual bool _alive
		{
			get { return !_destroyed; }
		}

		/// <summary>
		/// A field-for-field copy with its own id, for assets that are not GameObjects.
		/// </summary>
		internal virtual Object _Copy()
		{
			Object copy = (Object)MemberwiseClone();
			copy._id = ++_nextId;
			return copy;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) {
				return false;
			}
			return _Compare(this, other as Object);
		}

		public override int GetHashCode()
		{
			return _id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		private static bool _Compare(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) {
				return true;
			}
			if (bNull) {
				return !a._alive;
			}
			if (aNull) {
				return !b._alive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return _Compare(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !_Compare(a, b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && o._alive;
		}

		#region Instantiate

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original);
		}

		#endregion

		#region Destroy

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!obj) {
				return;
			}
			if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
				return;
			}
			World.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj) {
				return;
			}
			World.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if ((object)go != null) {
				go.transform.root.gameObject._keep = true;
			}
		}

		#endregion

		#region Find

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = World.FindObjects(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return World.FindObjects(type, false);
		}

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return FindObjectsOfType(type);
		}

		#endregion
	}
}
