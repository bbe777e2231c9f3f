// Stand-in of iTween (tween plug-in): iTween, moving a transform over frames as a component added
// to the moved GameObject.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// linear moves at an even pace; easeOutExpo, taken when no "easetype" is given, slows down towards the end.
	/// </summary>
	public enum EaseType
	{
		linear,
		easeOutExpo,
	}

	/// <summary>
	/// "to" moves to a position, "add" moves by an amount.
	/// </summary>
	string _method;
	Hashtable _args;
	float _time;
	EaseType _easeType;
	Vector3 _from;
	Vector3 _to;
	Vector3 _moved;
	float _runningTime;
	bool _started;

	/// <summary>
	/// Makes an argument table from name, value pairs.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>
	/// Moves in world space to "position" (a Vector3).
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		_Launch(target, args, "to");
	}

	/// <summary>
	/// Moves by "amount" in the object's own space.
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
		iTween tween = target.AddComponent<iTween>();
		tween._method = method;
		tween._args = args;
		tween._time = Convert.ToSingle(args["time"]);
		tween._easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
	}

	/// <summary>
	/// Takes the start and the end of the move on the first frame.
	/// </summary>
	void _Begin()
	{
		_started = true;
		_from = transform.position;
		_to = (Vector3)_args[(_method == "to") ? "position" : "amount"];
		_moved = Vector3.zero;
	}

	void Update()
	{
		if (!_started)
		{
			_Begin();
		}

		_runningTime += Time.deltaTime;
		bool done = _runningTime >= _time;
		float percentage = done ? 1f : _runningTime / _time;
		_Apply((_easeType == EaseType.linear || percentage >= 1f) ? percentage : 1f - Mathf.Pow(2f, -10f * percentage));
		_Callback("onupdate");

		if (done)
		{
			_Callback("oncomplete");
			Destroy(this);
		}
	}

	void _Apply(float eased)
	{
		if (_method == "to")
		{
			transform.position = _from + (_to - _from) * eased;
		}
		else
		{
			Vector3 target = _to * eased;
			transform.Translate(target - _moved);
			_moved = target;
		}
	}

	/// <summary>
	/// Sends the named callback ("oncomplete", "onupdate") to the object given as its target ("oncompletetarget", ...).
	/// </summary>
	void _Callback(string name)
	{
		if (_args.Contains(name))
		{
			((GameObject)_args[name + "target"]).SendMessage(_args[name].ToString(), SendMessageOptions.DontRequireReceiver);
		}
	}
}
