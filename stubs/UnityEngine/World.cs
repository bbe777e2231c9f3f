// Stand-in of the Unity engine (UnityEngine): the world of live objects, activation, destruction, levels and the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static int creatingAssets;
		internal static int deferAwake;
		internal static bool inEndOfFrame;
		internal static string pendingLevel;
		private static readonly List<AsyncOperation> _pendingOperations = new List<AsyncOperation>();
		private static float _fixedAccumulator;

		internal static void Reset()
		{
			foreach (GameObject go in objects) {
				go._destroyed = true;
				foreach (Component c in go._components) {
					c._destroyed = true;
				}
			}
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			invokes.Clear();
			assets.Clear();
			sceneNames.Clear();
			sceneBuilders.Clear();
			creatingAssets = 0;
			deferAwake = 0;
			inEndOfFrame = false;
			pendingLevel = null;
			_pendingOperations.Clear();
			_fixedAccumulator = 0f;
			Camera._current = null;
		}

		#region Activation

		/// <summary>
		/// Runs a change of activeSelf or parent, then sends Awake/OnEnable or OnDisable to every object of the
		/// subtree whose activeInHierarchy changed.
		/// </summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			if (!go._inScene || go._destroyed) {
				change();
				return;
			}
			List<GameObject> subtree = new List<GameObject>();
			Collect(go._transform, subtree);
			bool[] before = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++) {
				before[i] = subtree[i].activeInHierarchy;
			}
			change();
			for (int i = 0; i < subtree.Count; i++) {
				GameObject o = subtree[i];
				if (o._destroyed || before[i] == o.activeInHierarchy) {
					continue;
				}
				if (before[i]) {
					Deactivate(o);
				} else {
					Activate(o);
				}
			}
		}

		internal static void Collect(Transform t, List<GameObject> into)
		{
			into.Add(t._gameObject);
			foreach (Transform child in t._children) {
				Collect(child, into);
			}
		}

		/// <summary>
		/// Awake for components that never had it, OnEnable for enabled behaviours.
		/// </summary>
		internal static void Activate(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) {
				if (c._destroyed || !go.activeInHierarchy) {
					continue;
				}
				if (!c._awoken) {
					if (deferAwake == 0) {
						Awaken(c);
					}
				} else if (c is Behaviour && ((Behaviour)c)._enabled) {
					c._OnEnable();
				}
			}
		}

		internal static void Awaken(Component c)
		{
			c._awoken = true;
			c._Awake();
			if (!c._destroyed && c is Behaviour && ((Behaviour)c)._enabled && c._gameObject.activeInHierarchy) {
				c._OnEnable();
			}
		}

		/// <summary>
		/// After a scene was built or a tree cloned: Awake and OnEnable for every live component still waiting.
		/// </summary>
		internal static void AwakenPending()
		{
			foreach (GameObject go in objects.ToArray()) {
				if (go._destroyed || !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go._components.ToArray()) {
					if (!c._awoken && !c._destroyed && go.activeInHierarchy) {
						Awaken(c);
					}
				}
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go._components.ToArray()) {
				if (c._awoken && !c._destroyed && c is Behaviour && ((Behaviour)c)._enabled) {
					c._OnDisable();
				}
				if (c is MonoBehaviour) {
					StopCoroutines((MonoBehaviour)c);
				}
			}
		}

		#endregion

		#region Destruction

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((object)go != null) {
				List<GameObject> subtree = new List<GameObject>();
				Collect(go._transform, subtree);
				foreach (GameObject o in subtree) {
					if (o._inScene && o.activeInHierarchy) {
						Deactivate(o);
					}
				}
				foreach (GameObject o in subtree) {
					foreach (Component c in o._components.ToArray()) {
						if (c._awoken && !c._destroyed) {
							c._OnDestroy();
						}
					}
				}
				Transform parent = go._transform._parent;
				if ((object)parent != null) {
					parent._children.Remove(go._transform);
				}
				foreach (GameObject o in subtree) {
					o._destroyed = true;
					foreach (Component c in o._components) {
						_Forget(c);
					}
					objects.Remove(o);
				}
			} else if ((object)component != null) {
				// Destroying a Transform just returns here; Unity refuses it too, but logs an
				// error saying a Transform can't be destroyed.
				if (component is Transform) {
					return;
				}
				GameObject owner = component._gameObject;
				if (component._awoken && owner._inScene && owner.activeInHierarchy && component is Behaviour && ((Behaviour)component)._enabled) {
					component._OnDisable();
				}
				if (component._awoken) {
					component._OnDestroy();
				}
				owner._components.Remove(component);
				_Forget(component);
			} else {
				obj._destroyed = true;
			}
		}

		private static void _Forget(Component c)
		{
			c._destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) {
				StopCoroutines(mb);
				invokes.RemoveAll(i => i.owner == mb);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c._owner == owner) {
					c.Stop();
				}
			}
		}

		private static void _ProcessDestroys()
		{
			for (int pass = 0; pass < 100; pass++) {
				List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time || p.Key._destroyed);
				if (due.Count == 0) {
					return;
				}
				pendingDestroys.RemoveAll(p => p.Value <= Time.time || p.Key._destroyed);
				foreach (KeyValuePair<Object, float> p in due) {
					DestroyNow(p.Key);
				}
			}
		}

		#endregion

		#region Finding

		internal static Object[] FindObjects(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects) {
				if (go._destroyed || !go.activeInHierarchy) {
					continue;
				}
				if (type.IsInstanceOfType(go)) {
					found.Add(go);
				}
				foreach (Component c in go._components) {
					if (type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
				if (firstOnly && found.Count > 0) {
					break;
				}
			}
			// As in Unity, the array is of the asked type, so callers may cast it, e.g. (MeshFilter[]).
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		internal static T[] Cast<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++) {
				result[i] = (T)(object)components[i];
			}
			return result;
		}

		#endregion

		#region Messages to all

		internal static void SendToAll(string message, object value, bool hasValue)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (go._destroyed || !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go._components.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb._destroyed) {
						Messages.Send(mb, message, value, hasValue, true);
					}
				}
			}
		}

		/// <summary>
		/// The per-frame messages go to enabled behaviours of active objects that had Start.
		/// </summary>
		private static void _CallStarted(string message)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (go._destroyed || !go.activeInHierarchy) {
					continue;
				}
				_SendStarted(go, message);
			}
		}

		private static void _SendStarted(GameObject go, string message)
		{
			foreach (Component c in go._components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb._started && mb._enabled && !mb._destroyed && go.activeInHierarchy) {
					Messages.Send(mb, message, null, false, true);
				}
			}
		}

		private static void _RunStarts()
		{
			for (int pass = 0; pass < 100; pass++) {
				List<MonoBehaviour> starting = new List<MonoBehaviour>();
				foreach (GameObject go in objects) {
					if (go._destroyed || !go.activeInHierarchy) {
						continue;
					}
					foreach (Component c in go._components) {
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb._awoken && !mb._started && mb._enabled && !mb._destroyed) {
							starting.Add(mb);
						}
					}
				}
				if (starting.Count == 0) {
					return;
				}
				foreach (MonoBehaviour mb in starting) {
					if (!mb._started && mb._enabled && !mb._destroyed && mb._gameObject.activeInHierarchy) {
						mb._started = true;
						Messages.Send(mb, "Start", null, false, true);
					}
				}
			}
		}

		#endregion

		#region Frame loop

		/// <summary>
		/// One frame: Input's Down/Up, FixedUpdate steps, Start, Update, due Invokes, coroutines, LateUpdate, OnPostRender on each camera,
		/// end-of-frame coroutines, due Destroys, then a requested level load.
		/// </summary>
		internal static void Frame(float deltaTime)
		{
			Time._frameCount++;
			Time._unscaledTime += deltaTime;
			Time._deltaTime = deltaTime * Time.timeScale;
			Time._time += Time._deltaTime;
			Input.BeginFrame();

			_fixedAccumulator += Time._deltaTime;
			// Unity caps a long frame's fixed steps with Time.maximumDeltaTime; this stub has no
			// such cap, so a large deltaTime runs as many FixedUpdate steps as fit, e.g. 1 second
			// at a 0.02 step gives 50.
			while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime) {
				_fixedAccumulator -= Time.fixedDeltaTime;
				_CallStarted("FixedUpdate");
			}

			_RunStarts();
			_CallStarted("Update");
			_RunInvokes();
			_RunCoroutines(false);
			_TickEngine(Time._deltaTime);
			_CallStarted("LateUpdate");
			_Render();
			inEndOfFrame = true;
			try {
				_RunCoroutines(true);
			} finally {
				inEndOfFrame = false;
			}
			_ProcessDestroys();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadNow(level, true);
			}
		}

		/// <summary>
		/// Each enabled camera renders (nothing is drawn here), then its object's scripts get OnPostRender,
		/// Camera.current being that camera.
		/// </summary>
		private static void _Render()
		{
			foreach (Camera camera in FindObjects(typeof(Camera), false)) {
				if (!camera._enabled || camera._destroyed) {
					continue;
				}
				Camera._current = camera;
				_SendStarted(camera._gameObject, "OnPostRender");
			}
		}

		private static void _TickEngine(float deltaTime)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (go._destroyed || !go.activeInHierarchy) {
					continue;
				}
				foreach (Component c in go._components.ToArray()) {
					if (c._awoken && !c._destroyed && !(c is MonoBehaviour) && (!(c is Behaviour) || ((Behaviour)c)._enabled)) {
						c._Tick(deltaTime);
					}
				}
			}
		}

		private static void _RunInvokes()
		{
			foreach (Invocation invocation in invokes.ToArray()) {
				if (!invokes.Contains(invocation) || Time.time < invocation.time) {
					continue;
				}
				invokes.Remove(invocation);
				if (!invocation.owner._destroyed) {
					Messages.Send(invocation.owner, invocation.methodName, null, false, true);
				}
			}
		}

		private static void _RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c._done) {
					continue;
				}
				if (c._owner._destroyed) {
					c.Stop();
				} else if (c.IsDue(endOfFrame)) {
					c.Advance();
				}
			}
		}

		#endregion

		#region Levels

		internal static string SceneName(int index)
		{
			if (index >= 0 && index < sceneNames.Count) {
				return sceneNames[index];
			}
			Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
			return null;
		}

		internal static int SceneIndex(string name)
		{
			int index = sceneNames.IndexOf(name);
			if (index < 0) {
				// A name not yet in the list is appended instead of failing. LoadNow then still
				// ends the current scene and reports the name as loaded, even when no builder
				// exists. In Unity a scene missing from the build settings is not loaded and an
				// error is logged.
				sceneNames.Add(name);
				index = sceneNames.Count - 1;
			}
			return index;
		}

		internal static AsyncOperation RequestLevel(string name)
		{
			AsyncOperation operation = new AsyncOperation();
			if (name == null) {
				operation._isDone = true;
				return operation;
			}
			pendingLevel = name;
			_pendingOperations.Add(operation);
			return operation;
		}

		/// <summary>
		/// Ends the current scene (objects not kept by DontDestroyOnLoad are destroyed), runs the scene's builder
		/// with Awake held back until it is done, then Awake/OnEnable, then OnLevelWasLoaded if asked.
		/// </summary>
		internal static void LoadNow(string name, bool sendLoaded)
		{
			foreach (GameObject go in objects.ToArray()) {
				if (!go._destroyed && (object)go._transform._parent == null && !go._keep) {
					DestroyNow(go);
				}
			}
			pendingDestroys.RemoveAll(p => p.Key._destroyed);
			Application._loadedLevelName = name;
			Application._loadedLevel = SceneIndex(name);
			Action build;
			if (sceneBuilders.TryGetValue(name, out build) && build != null) {
				deferAwake++;
				try {
					build();
				} catch (Exception e) {
					Debug.LogException(e);
				} finally {
					deferAwake--;
				}
			}
			AwakenPending();
			if (sendLoaded) {
				SendToAll("OnLevelWasLoaded", Application._loadedLevel, true);
			}
			foreach (AsyncOperation operation in _pendingOperations) {
				operation._isDone = true;
			}
			_pendingOperations.Clear();
		}

		#endregion
	}
}
