// Stand-in of the Unity engine (UnityEngine): Component and Behaviour, parts of a GameObject.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;

		internal override string _GetName()
		{
			return (object)_gameObject != null ? _gameObject.name : base._GetName();
		}

		internal override void _SetName(string value)
		{
			if ((object)_gameObject != null) {
				_gameObject.name = value;
			} else {
				base._SetName(value);
			}
		}

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return (object)_gameObject != null ? _gameObject._transform : null; }
		}

		public string tag
		{
			get { return _gameObject.tag; }
			set { _gameObject.tag = value; }
		}

		#region Shortcuts (legacy)

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		#endregion

		#region Life (called by the frame loop)

		internal virtual void _Awake()
		{
		}

		internal virtual void _OnEnable()
		{
		}

		internal virtual void _OnDisable()
		{
		}

		internal virtual void _OnDestroy()
		{
		}

		/// <summary>
		/// The engine's own per-frame work (animation, audio and particle time), after coroutines and before LateUpdate.
		/// </summary>
		internal virtual void _Tick(float deltaTime)
		{
		}

		#endregion

		#region Components

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return _gameObject.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		#endregion

		#region Messages

		public void SendMessage(string methodName)
		{
			_gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			_gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			_gameObject.SendMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			_gameObject.BroadcastMessage(methodName, options);
		}

		#endregion
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set {
				if (_enabled == value) {
					return;
				}
				_enabled = value;
				if (_awoken && !_destroyed && _gameObject._inScene && _gameObject.activeInHierarchy) {
					if (value) {
						_OnEnable();
					} else {
						_OnDisable();
					}
				}
			}
		}
	}
}
