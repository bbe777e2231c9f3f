// Stand-in of NGUI (UI plug-in): UIInput, an editable text field shown through its label.
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	static UIInput _current;

	public UILabel label;
	public string caratChar = "|";

	/// <summary>
	/// Told of every input, with the typed characters as the argument.
	/// </summary>
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string _text = "";

	public string text
	{
		get { return _text; }
		set
		{
			_text = (value != null) ? value : "";
			_UpdateLabel();
		}
	}

	/// <summary>
	/// Selecting takes the text the label shows (set from outside) as the field's text, as NGUI's
	/// OnSelect does; the label then shows it with the caret.
	/// </summary>
	public bool selected
	{
		get { return _current == this; }
		set
		{
			if (value)
			{
				if (_current != this)
				{
					UIInput old = _current;
					if (label != null)
					{
						_text = label.text;
					}
					_current = this;
					if (old != null)
					{
						old._UpdateLabel();
					}
					_UpdateLabel();
				}
			}
			else if (_current == this)
			{
				_current = null;
				_UpdateLabel();
			}
		}
	}

	/// <summary>
	/// Takes the text the label shows now (set from outside) as the field's text.
	/// </summary>
	public void InitName()
	{
		string shown = (label != null) ? label.text : "";
		if (selected && shown.EndsWith(caratChar))
		{
			shown = shown.Substring(0, shown.Length - caratChar.Length);
		}
		text = shown;
	}

	void Awake()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		if (label != null)
		{
			_text = label.text;
		}
	}

	void OnSelect(bool isSelected)
	{
		selected = isSelected;
	}

	/// <summary>
	/// Typed characters while selected: a backspace takes the last character off, control characters
	/// (Return and Enter among them) are left out, printable ones are appended; the receiver then gets
	/// what was typed.
	/// </summary>
	void OnInput(string input)
	{
		if (!selected || !enabled || string.IsNullOrEmpty(input))
		{
			return;
		}
		StringBuilder typed = new StringBuilder(_text);
		foreach (char c in input)
		{
			if (c >= ' ')
			{
				typed.Append(c);
			}
			else if (c == '\b' && typed.Length > 0)
			{
				typed.Length--;
			}
		}
		text = typed.ToString();

		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, input, SendMessageOptions.DontRequireReceiver);
		}
	}

	void _UpdateLabel()
	{
		if (label != null)
		{
			label.text = selected ? _text + caratChar : _text;
		}
	}
}
