// Stand-in of the Unity engine (UnityEngine): Host, the part Unity does not have, which the start and the tests use to make scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Set by Application.Quit unless a receiver of OnApplicationQuit called Application.CancelQuit.
		/// </summary>
		public static bool quitRequested;

		/// <summary>
		/// Every exception given to Debug.LogException, including those thrown by messages and coroutines.
		/// </summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>
		/// An empty world: no objects, assets, scenes; time 0; input cleared; PlayerPrefs emptied in memory;
		/// Random seeded with 0.
		/// </summary>
		public static void Reset()
		{
			World.Reset();
			Random.seed = 0;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			PlayerPrefs.Reset();
			Resources._cache.Clear();
			Application._loadedLevel = 0;
			Application._loadedLevelName = "";
			Application.lastOpenedURL = null;
			quitRequested = false;
			exceptions.Clear();
		}

		/// <summary>
		/// Loads a scene now, as the first scene is loaded: the current scene ends (objects not kept by
		/// DontDestroyOnLoad are destroyed), loadedLevelName becomes name, build creates the root objects
		/// (new GameObject, AddComponent, setting fields) and only then Awake and OnEnable run on all of them.
		/// No OnLevelWasLoaded is sent. Start runs in the next Step.
		/// </summary>
		public static void LoadScene(string name, Action build = null)
		{
			RegisterScene(name, build);
			World.pendingLevel = null;
			World.LoadNow(name, false);
		}

		/// <summary>
		/// Gives the scene a level index (in call order) and the builder Application.LoadLevel(name) runs;
		/// a scene without a builder loads empty.
		/// </summary>
		public static void RegisterScene(string name, Action build = null)
		{
			World.SceneIndex(name);
			World.sceneBuilders[name] = build;
		}

		/// <summary>
		/// Makes a prefab: a GameObject outside the scene (no messages, not found by Find) that build fills;
		/// GameObjects made inside build are part of the prefab too. Resources.Load(name) returns it and
		/// Object.Instantiate clones it into the scene.
		/// </summary>
		public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
		{
			return CreatePrefab(name, build, true);
		}

		internal static GameObject CreatePrefab(string name, Action<GameObject> build, bool register)
		{
			World.creatingAssets++;
			try {
				GameObject prefab = new GameObject(name);
				if (build != null) {
					build(prefab);
				}
				if (register) {
					World.assets[name] = prefab;
				}
				return prefab;
			} finally {
				World.creatingAssets--;
			}
		}

		/// <summary>
		/// Resources.Load(name) returns this asset (when it is of the asked type).
		/// </summary>
		public static void RegisterAsset(string name, Object asset)
		{
			World.assets[name] = asset;
		}

		/// <summary>
		/// Runs frames; each: Input Down/Up, FixedUpdate steps, Start for new behaviours, Update, due Invokes,
		/// coroutines (null, 0, WaitForSeconds, nested), LateUpdate, WaitForEndOfFrame coroutines, due
		/// Destroys, then a level requested by Application.LoadLevel.
		/// </summary>
		public static void Step(int frames, float deltaTime)
		{
			for (int i = 0; i < frames; i++) {
				World.Frame(deltaTime);
			}
		}
	}

	/// <summary>
	/// Instantiate: a GameObject tree is copied with its components; references to objects inside the tree
	/// point to their copies. Field values are copied as Unity would: values, strings and engine objects;
	/// arrays and lists as new ones; [Serializable] classes in serialized fields as deep copies. Delegates and
	/// other runtime objects keep what the new component's initializers give.
	/// </summary>
	internal static class Cloner
	{
		private static readonly HashSet<Type> _engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		internal static Object Clone(Object original)
		{
			if (!original) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Component originalComponent = original as Component;
			GameObject originalObject = (object)originalComponent != null ? originalComponent._gameObject : original as GameObject;
			if ((object)originalObject == null) {
				Object copy = original._Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = _CloneTree(originalObject._transform, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs) {
				_CopyFields(pair.Key, pair.Value, map);
			}
			root.name = originalObject.name + "(Clone)";
			root._transform.localPosition = originalObject._transform.position;
			root._transform.localRotation = originalObject._transform.rotation;
			if (root._inScene && World.deferAwake == 0) {
				List<GameObject> subtree = new List<GameObject>();
				World.Collect(root._transform, subtree);
				foreach (GameObject go in subtree) {
					if (!go._destroyed && go.activeInHierarchy) {
						World.Activate(go);
					}
				}
			}
			return (object)originalComponent != null ? (Object)map[originalComponent] : root;
		}

		private static GameObject _CloneTree(Transform original, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject source = original._gameObject;
			GameObject copy = new GameObject(source.name);
			copy._activeSelf = source._activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._transform.localPosition = original.localPosition;
			copy._transform.localRotation = original.localRotation;
			copy._transform.localScale = original.localScale;
			map[source] = copy;
			map[original] = copy._transform;
			foreach (Component c in source._components) {
				if (c is Transform || c._destroyed) {
					continue;
				}
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone._gameObject = copy;
				copy._components.Add(clone);
				map[c] = clone;
				pairs.Add(new KeyValuePair<Component, Component>(c, clone));
			}
			foreach (Transform child in original._children) {
				GameObject childCopy = _CloneTree(child, map, pairs);
				childCopy._transform._parent = copy._transform;
				copy._transform._children.Add(childCopy._transform);
			}
			return copy;
		}

		private static void _CopyFields(object source, object target, Dictionary<object, object> map)
		{
			if (source is Behaviour) {
				((Behaviour)target)._enabled = ((Behaviour)source)._enabled;
			}
			for (Type t = source.GetType(); t != null && !_engineBases.Contains(t) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized) {
						continue;
					}
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
					object value;
					if (_Copy(f.GetValue(source), serialized, map, out value)) {
						f.SetValue(target, value);
					}
				}
			}
		}

		/// <summary>
		/// False when the target keeps its own value.
		/// </summary>
		private static bool _Copy(object value, bool serialized, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if (value == null || value is string || value is ValueType) {
				return true;
			}
			object mapped;
			if (map.TryGetValue(value, out mapped)) {
				copy = mapped;
				return true;
			}
			if (value is Object) {
				return true;
			}
			if (value is Delegate) {
				return false;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				Array array = (Array)value;
				Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					object element;
					if (_Copy(array.GetValue(i), serialized, map, out element)) {
						newArray.SetValue(element, i);
					}
				}
				copy = newArray;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					object element;
					list.Add(_Copy(item, serialized, map, out element) ? element : null);
				}
				copy = list;
				return true;
			}
			if (serialized && type.IsSerializable && !type.IsGenericType) {
				object deep = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = deep;
				_CopyFields(value, deep, map);
				copy = deep;
				return true;
			}
			return false;
		}
	}
}
