// Stand-in of NGUI (UI plug-in): UICheckbox, a checked state toggled by clicks.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public UISprite checkSprite;
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool _checked = true;

	public bool isChecked
	{
		get { return _checked; }
		set { _Set(value); }
	}

	void Awake()
	{
		_checked = startsChecked;
		if (checkSprite != null)
		{
			checkSprite.alpha = _checked ? 1f : 0f;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}

	/// <summary>
	/// Shows or hides the check mark and tells the receivers when the state changed.
	/// </summary>
	void _Set(bool state)
	{
		if (_checked == state)
		{
			return;
		}
		_checked = state;
		if (checkSprite != null)
		{
			checkSprite.alpha = state ? 1f : 0f;
		}

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		}
		if (onStateChange != null)
		{
			onStateChange(state);
		}
	}
}
