// Stand-in of NGUI (UI plug-in): UILabel, a widget printing text with a bitmap font.
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>
	/// Width of one printed character as a fraction of the font size; the stand-in has no glyph
	/// metrics, so every character is taken as this wide.
	/// </summary>
	const float CHAR_WIDTH = 0.5f;

	[SerializeField] UIFont _font;
	[SerializeField] string _text = "";
	[SerializeField] float _effectWidth = 1f;
	[SerializeField] int _lineWidth = 0;

	bool _stale = true;
	string _processedText = "";
	Vector2 _size = Vector2.zero;

	public UIFont font
	{
		get { return _font; }
		set
		{
			if (_font != value)
			{
				_font = value;
				hasChanged = true;
			}
		}
	}

	public string text
	{
		get { return _text; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (_text != value)
			{
				_text = value;
				hasChanged = true;
			}
		}
	}

	/// <summary>
	/// Widest a printed line may be, in pixels; 0 leaves lines unwrapped.
	/// </summary>
	public int lineWidth
	{
		get { return _lineWidth; }
		set
		{
			if (_lineWidth != value)
			{
				_lineWidth = value;
				hasChanged = true;
			}
		}
	}

	public virtual float effectWidth
	{
		get { return _effectWidth; }
		set
		{
			if (_effectWidth != value)
			{
				_effectWidth = value;
				hasChanged = true;
			}
		}
	}

	/// <summary>
	/// True while the printed text must be worked out again; setting it true also marks the widget changed.
	/// </summary>
	protected bool hasChanged
	{
		get { return _stale; }
		set
		{
			_stale = value;
			mChanged = mChanged || value;
		}
	}

	/// <summary>
	/// The text as printed: escaped "\n" sequences become line breaks, and lines longer than
	/// lineWidth are broken between words.
	/// </summary>
	public string processedText
	{
		get
		{
			_Process();
			return _processedText;
		}
	}

	/// <summary>
	/// Printed size in font-size units: x is the widest line, y the number of lines.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			_Process();
			return _size;
		}
	}

	/// <summary>
	/// Height of one printed line in pixels (the label's scale is its font size).
	/// </summary>
	public float lineHeight
	{
		get { return cachedTransform.localScale.y; }
	}

	void _Process()
	{
		if (!_stale)
		{
			return;
		}
		_stale = false;
		_processedText = _text.Replace("\\n", "\n");
		float charPixels = cachedTransform.localScale.x * CHAR_WIDTH;
		if (_lineWidth > 0 && charPixels > 0f)
		{
			_processedText = _Wrap(_processedText, Mathf.Max(1, Mathf.FloorToInt(_lineWidth / charPixels)));
		}

		string[] lines = _processedText.Split('\n');
		int widest = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			widest = Mathf.Max(widest, lines[i].Length);
		}
		_size = (_processedText.Length == 0) ? Vector2.zero : new Vector2(widest * CHAR_WIDTH, lines.Length);
	}

	static string _Wrap(string text, int maxChars)
	{
		StringBuilder final = new StringBuilder();
		string[] paragraphs = text.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0)
			{
				final.Append('\n');
			}
			string line = "";
			foreach (string word in paragraphs[p].Split(' '))
			{
				string rest = word;
				if (line.Length > 0 && line.Length + 1 + rest.Length > maxChars)
				{
					final.Append(line).Append('\n');
					line = "";
				}
				else if (line.Length > 0)
				{
					line += " ";
				}
				while (line.Length + rest.Length > maxChars)
				{
					int cut = maxChars - line.Length;
					final.Append(line).Append(rest.Substring(0, cut)).Append('\n');
					line = "";
					rest = rest.Substring(cut);
				}
				line += rest;
			}
			final.Append(line);
		}
		return final.ToString();
	}
}
