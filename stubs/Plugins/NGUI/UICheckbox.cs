// Stand-in of NGUI (UI plug-in): UICheckbox, a checked state toggled by clicks.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool _checked = true;

	public bool isChecked
	{
		get { return _checked; }
		set { _Set(value); }
	}

	/// <summary>
	/// A click on a checkbox that is on flips it.
	/// </summary>
	void OnClick()
	{
		if (enabled)
		{
			_Set(!_checked);
		}
	}

	/// <summary>
	/// Stores the state; a change is sent to the receiver's functionName with the new state.
	/// </summary>
	void _Set(bool state)
	{
		bool changed = _checked != state;
		_checked = state;
		if (changed && eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		}
	}
}
