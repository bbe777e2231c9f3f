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

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}

	/// <summary>
	/// Tells the receiver when the state changed.
	/// </summary>
	void _Set(bool state)
	{
		if (_checked == state)
		{
			return;
		}
		_checked = state;

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		}
	}
}
