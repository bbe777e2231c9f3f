// Stand-in of the Unity engine (UnityEngine): GameObject, its components, activation, tags and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _inScene;
		internal bool _keep;
		private string _tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_inScene = World.creatingAssets == 0;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (_inScene) {
				World.objects.Add(this);
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		/// <summary>
		/// This stub accepts any string, and null becomes "Untagged". Unity reports an error for a
		/// tag that is not defined in its tag manager.
		/// </summary>
		public string tag
		{
			get { return _tag; }
			set { _tag = value ?? "Untagged"; }
		}

		#region Shortcuts (legacy)

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		#endregion

		#region Activation

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get {
				Transform parent = _transform._parent;
				return _activeSelf && ((object)parent == null || parent._gameObject.activeInHierarchy);
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) {
				return;
			}
			World.ChangeActivation(this, () => _activeSelf = value);
		}

		public void SetActiveRecursively(bool state)
		{
			World.ChangeActivation(this, () => _SetActiveTree(_transform, state));
		}

		private static void _SetActiveTree(Transform t, bool state)
		{
			t._gameObject._activeSelf = state;
			foreach (Transform child in t._children) {
				_SetActiveTree(child, state);
			}
		}

		#endregion

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(require.m_Type0) == null) {
					AddComponent(require.m_Type0);
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			if (_inScene && activeInHierarchy && World.deferAwake == 0) {
				World.Awaken(component);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return World.Cast<T>(GetComponents(typeof(T)));
		}

		public Component[] GetComponents(Type type)
		{
			return _components.FindAll(type.IsInstanceOfType).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			return _FindInChildren(_transform, type);
		}

		private static Component _FindInChildren(Transform t, Type type)
		{
			GameObject go = t._gameObject;
			if (!go.activeInHierarchy) {
				return null;
			}
			Component found = go.GetComponent(type);
			if (found != null) {
				return found;
			}
			foreach (Transform child in t._children) {
				found = _FindInChildren(child, type);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return World.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			_CollectInChildren(_transform, type, includeInactive, found);
			return found.ToArray();
		}

		private static void _CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t._gameObject.activeInHierarchy) {
				return;
			}
			found.AddRange(t._gameObject.GetComponents(type));
			foreach (Transform child in t._children) {
				_CollectInChildren(child, type, includeInactive, found);
			}
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.SendToObject(this, methodName, value);
			Messages.CheckReceiver(received, methodName, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = _Broadcast(_transform, methodName, parameter);
			Messages.CheckReceiver(received, methodName, options);
		}

		private bool _Broadcast(Transform t, string methodName, object parameter)
		{
			if (t != _transform && !t._gameObject.activeInHierarchy) {
				return false;
			}
			bool received = Messages.SendToObject(t._gameObject, methodName, parameter);
			foreach (Transform child in t._children.ToArray()) {
				received |= _Broadcast(child, methodName, parameter);
			}
			return received;
		}

		#endregion

		#region Find

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			int first = rooted ? 1 : 0;
			foreach (GameObject go in World.objects.ToArray()) {
				if (!go._alive || !go.activeInHierarchy || go.name != parts[first]) {
					continue;
				}
				if (rooted && (object)go._transform._parent != null) {
					continue;
				}
				if (parts.Length == first + 1) {
					return go;
				}
				Transform found = go._transform.Find(string.Join("/", parts, first + 1, parts.Length - first - 1));
				if ((object)found != null && found._gameObject.activeInHierarchy) {
					return found._gameObject;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// A tag that is not defined just matches nothing here and gives an empty array, whereas
		/// Unity reports an error for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return World.objects.FindAll(go => go._alive && go.activeInHierarchy && go._tag == tag).ToArray();
		}

		#endregion
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
