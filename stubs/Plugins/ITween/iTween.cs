// Stand-in of iTween (tween plug-in): iTween, moving a transform over frames as a component added
// to the moved GameObject.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	/// <summary>
	/// "to" moves to a position, "add" moves by an amount.
	/// </summary>
	string _method;
	Hashtable _args;
	float _time;
	float _delay;
	EaseType _easeType;
	LoopType _loopType;
	bool _isLocal;
	Vector3 _from;
	Vector3 _to;
	Vector3 _moved;
	float _runningTime;
	bool _started;
	bool _reverse;

	/// <summary>
	/// Makes an argument table from name, value pairs.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
		{
			hashTable.Add(args[i], args[i + 1]);
		}
		return hashTable;
	}

	/// <summary>
	/// Moves to "position" (a Vector3 or Transform) or to "x", "y", "z", in world space unless
	/// "islocal" is set.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		_Launch(target, args, "to");
	}

	/// <summary>
	/// Moves by "amount" (or "x", "y", "z") in the object's own space.
	/// </summary>
	public static void MoveAdd(GameObject target, Hashtable args)
	{
		_Launch(target, args, "add");
	}

	public static void MoveAdd(GameObject target, Vector3 amount, float time)
	{
		MoveAdd(target, Hash("amount", amount, "time", time));
	}

	static void _Launch(GameObject target, Hashtable args, string method)
	{
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args)
		{
			clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween._method = method;
		tween._args = clean;
		tween._time = _Float(clean, "time", 1f);
		tween._delay = _Float(clean, "delay", 0f);
		tween._easeType = _Enum(clean, "easetype", EaseType.easeOutExpo);
		tween._loopType = _Enum(clean, "looptype", LoopType.none);
		tween._isLocal = clean.Contains("islocal") && Convert.ToBoolean(clean["islocal"]);
	}

	static float _Float(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	static T _Enum<T>(Hashtable args, string key, T fallback) where T : struct
	{
		if (!args.Contains(key))
		{
			return fallback;
		}
		object value = args[key];
		return (value is T) ? (T)value : (T)Enum.Parse(typeof(T), value.ToString(), true);
	}

	/// <summary>
	/// Works out where the move starts and ends, once the delay is over.
	/// </summary>
	void _Begin()
	{
		_started = true;
		_from = _isLocal ? transform.localPosition : transform.position;
		if (_method == "to")
		{
			_to = _from;
			if (_args.Contains("position"))
			{
				object p = _args["position"];
				Transform t = p as Transform;
				_to = (t != null) ? (_isLocal ? t.localPosition : t.position) : (Vector3)p;
			}
			_to = _Axes(_to);
		}
		else
		{
			_to = _Axes(_args.Contains("amount") ? (Vector3)_args["amount"] : Vector3.zero);
		}
		_moved = Vector3.zero;
	}

	Vector3 _Axes(Vector3 v)
	{
		return new Vector3(_Float(_args, "x", v.x), _Float(_args, "y", v.y), _Float(_args, "z", v.z));
	}

	void Update()
	{
		if (_args == null)
		{
			return;
		}
		if (!_started)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0f)
			{
				return;
			}
			_Begin();
		}

		_runningTime += Time.deltaTime;
		bool done = _runningTime >= _time;
		float percentage = done ? 1f : _runningTime / _time;
		_Apply(_Ease(_easeType, _reverse ? 1f - percentage : percentage));
		_Callback("onupdate");

		if (!done)
		{
			return;
		}
		if (_loopType == LoopType.none)
		{
			_Callback("oncomplete");
			Destroy(this);
		}
		else
		{
			_runningTime = 0f;
			if (_loopType == LoopType.pingPong)
			{
				_reverse = !_reverse;
			}
			else if (_method == "add")
			{
				_moved = Vector3.zero;
			}
			else
			{
				_Apply(0f);
			}
		}
	}

	void _Apply(float eased)
	{
		if (_method == "to")
		{
			Vector3 pos = _from + (_to - _from) * eased;
			if (_isLocal)
			{
				transform.localPosition = pos;
			}
			else
			{
				transform.position = pos;
			}
		}
		else
		{
			Vector3 target = _to * eased;
			transform.Translate(target - _moved);
			_moved = target;
		}
	}

	/// <summary>
	/// Sends the named callback ("oncomplete", "onupdate") to its target, this object by default,
	/// with its params when given.
	/// </summary>
	void _Callback(string name)
	{
		if (!_args.Contains(name))
		{
			return;
		}
		GameObject target = _args.Contains(name + "target") ? (GameObject)_args[name + "target"] : gameObject;
		string message = _args[name].ToString();
		if (_args.Contains(name + "params"))
		{
			target.SendMessage(message, _args[name + "params"], SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float _Ease(EaseType type, float t)
	{
		switch (type)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeOutQuad:
				return t * (2f - t);
			case EaseType.easeInOutQuad:
				return (t < 0.5f) ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic:
				return (t < 0.5f) ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInExpo:
				return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo:
				return (t >= 1f) ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f)
				{
					return t;
				}
				return (t < 0.5f) ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			default:
				return t;
		}
	}
}
