// Stand-in of NGUI (UI plug-in): UICamera, the event system sending pointer messages to UI objects.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> _list = new List<UICamera>();

	/// <summary>
	/// Touch that caused the current message: -1 left, -2 right, -3 middle mouse button.
	/// </summary>
	public static int currentTouchID = -1;

	/// <summary>
	/// Screen position of the last touch or click.
	/// </summary>
	public static Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>
	/// Last raycast hit under the pointer.
	/// </summary>
	public static RaycastHit lastHit;

	/// <summary>
	/// Camera of the first UICamera, or the main camera when no UICamera is in the scene.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] != null && _list[i].camera != null)
				{
					return _list[i].camera;
				}
			}
			return Camera.main;
		}
	}

	/// <summary>
	/// Delivers one NGUI event message (OnClick, OnPress, OnHover, OnDrag, OnInput, OnSelect, ...)
	/// to the object as the pointer would: the touch id and position are set first, then every
	/// component of the object receives it.
	/// </summary>
	public static void Deliver(GameObject target, string message, object arg = null, int touchID = -1)
	{
		if (target == null)
		{
			return;
		}
		currentTouchID = touchID;
		lastTouchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (arg == null)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// A full click with the given button: OnPress(true), OnPress(false), then OnClick.
	/// </summary>
	public static void Click(GameObject target, int touchID = -1)
	{
		Deliver(target, "OnPress", true, touchID);
		Deliver(target, "OnPress", false, touchID);
		Deliver(target, "OnClick", null, touchID);
	}

	void Awake()
	{
		_list.Add(this);
	}

	void OnDestroy()
	{
		_list.Remove(this);
	}
}
