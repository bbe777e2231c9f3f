// Stand-in of the Unity engine (UnityEngine): MonoBehaviour, its messages found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		internal override void _Awake()
		{
			Messages.Send(this, "Awake", null, false, true);
		}

		internal override void _OnEnable()
		{
			Messages.Send(this, "OnEnable", null, false, true);
		}

		internal override void _OnDisable()
		{
			Messages.Send(this, "OnDisable", null, false, true);
		}

		internal override void _OnDestroy()
		{
			Messages.Send(this, "OnDestroy", null, false, true);
		}

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return _Start(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Messages.Find(GetType(), methodName, value != null);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try {
				routine = (IEnumerator)method.Invoke(this, Messages.Arguments(method, value));
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
			return _Start(routine, methodName);
		}

		private Coroutine _Start(IEnumerator routine, string methodName)
		{
			// A null routine returns null here without an error, while Unity's
			// StartCoroutine(IEnumerator) throws a NullReferenceException for a null routine.
			if (routine == null) {
				return null;
			}
			if (!_gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine, methodName);
			World.coroutines.Add(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in World.coroutines.ToArray()) {
				if (c._owner == this && c._methodName == methodName) {
					c.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine._owner == this) {
				routine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			World.StopCoroutines(this);
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			World.invokes.Add(new Invocation { owner = this, methodName = methodName, time = Time.time + time });
		}

		public void CancelInvoke(string methodName)
		{
			World.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);
		}

		#endregion
	}

	internal sealed class Invocation
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal float time;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// A running routine. Its wait is what it last yielded; the frame loop resumes it when the wait is over.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal readonly string _methodName;
		internal bool _done;
		private object _wait;
		private int _frame;
		private float _until;
		private bool _inEndOfFrame;
		private readonly List<Coroutine> _waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_routine = routine;
			_methodName = methodName;
		}

		internal void Stop()
		{
			_done = true;
			World.coroutines.Remove(this);
		}

		internal bool IsDue(bool endOfFrame)
		{
			if (_done) {
				return false;
			}
			if (_wait is WaitForEndOfFrame) {
				return endOfFrame && !(_inEndOfFrame && _frame == Time.frameCount);
			}
			if (endOfFrame || _frame == Time.frameCount) {
				return false;
			}
			if (_wait is WaitForSeconds) {
				return Time.time >= _until;
			}
			if (_wait is Coroutine) {
				return ((Coroutine)_wait)._done;
			}
			if (_wait is AsyncOperation) {
				return ((AsyncOperation)_wait).isDone;
			}
			if (_wait is WWW) {
				return ((WWW)_wait).isDone;
			}
			return true;
		}

		internal void Advance()
		{
			bool more;
			try {
				more = _routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (_done) {
				return;
			}
			if (!more) {
				_Finish();
				return;
			}
			_wait = _routine.Current;
			_frame = Time.frameCount;
			_inEndOfFrame = World.inEndOfFrame;
			if (_wait is WaitForSeconds) {
				_until = Time.time + ((WaitForSeconds)_wait)._seconds;
			} else if (_wait is IEnumerator) {
				Coroutine child = new Coroutine(_owner, (IEnumerator)_wait, null);
				World.coroutines.Add(child);
				_wait = child;
				child.Advance();
			}
			Coroutine waitFor = _wait as Coroutine;
			if (waitFor != null && !waitFor._done) {
				waitFor._waiters.Add(this);
			}
		}

		private void _Finish()
		{
			_done = true;
			World.coroutines.Remove(this);
			foreach (Coroutine waiter in _waiters) {
				if (!waiter._done && waiter._wait == this) {
					waiter.Advance();
				}
			}
		}
	}

	/// <summary>
	/// Sends a message to any method of that name, at any access level, declared anywhere in the class chain.
	/// </summary>
	internal static class Messages
	{
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> _cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		private static MethodInfo[] _Candidates(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (!_cache.TryGetValue(key, out found)) {
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters) {
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				_cache[key] = found;
			}
			return found;
		}

		/// <summary>
		/// With a value: a one-parameter method taking it, else a parameterless one. Without: a parameterless one,
		/// else (unless engineMessage) a one-parameter method, which gets its default.
		/// </summary>
		internal static MethodInfo Find(Type type, string name, bool hasValue, object value = null, bool engineMessage = false)
		{
			MethodInfo[] candidates = _Candidates(type, name);
			if (hasValue) {
				foreach (MethodInfo m in candidates) {
					ParameterInfo[] p = m.GetParameters();
					if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(p[0].ParameterType) != null : p[0].ParameterType.IsInstanceOfType(value))) {
						return m;
					}
				}
			}
			foreach (MethodInfo m in candidates) {
				if (m.GetParameters().Length == 0) {
					return m;
				}
			}
			return candidates.Length > 0 && !engineMessage ? candidates[0] : null;
		}

		internal static object[] Arguments(MethodInfo method, object value)
		{
			ParameterInfo[] p = method.GetParameters();
			if (p.Length == 0) {
				return null;
			}
			if (value == null && p[0].ParameterType.IsValueType) {
				value = Activator.CreateInstance(p[0].ParameterType);
			}
			return new object[] { value };
		}

		/// <summary>
		/// Calls the method if the behaviour has one; an exception is logged and the caller goes on.
		/// </summary>
		internal static bool Send(MonoBehaviour target, string name, object value)
		{
			return Send(target, name, value, value != null, false);
		}

		/// <summary>
		/// An engine message (Awake, Update, Invoke, ...) goes only to a method that can take it as sent.
		/// </summary>
		internal static bool Send(MonoBehaviour target, string name, object value, bool hasValue, bool engineMessage)
		{
			MethodInfo method = Find(target.GetType(), name, hasValue, value, engineMessage);
			if (method == null) {
				return false;
			}
			object[] args;
			try {
				args = Arguments(method, value);
			} catch (Exception) {
				return false;
			}
			if (args != null && args[0] != null && !method.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])) {
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the parameter does not match.");
				return true;
			}
			try {
				object result = method.Invoke(target, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !target._destroyed && target._gameObject.activeInHierarchy) {
					target.StartCoroutine(routine);
				}
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb._destroyed) {
					received |= Send(mb, name, value);
				}
			}
			return received;
		}

		internal static void CheckReceiver(bool received, string name, SendMessageOptions options)
		{
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}
	}
}
