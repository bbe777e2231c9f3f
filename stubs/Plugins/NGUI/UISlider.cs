// Stand-in of NGUI (UI plug-in): UISlider, a 0..1 value shown by scaling its foreground.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	/// <summary>
	/// Number of distinct values; 0 or 1 means the value is continuous.
	/// </summary>
	public int numberOfSteps = 0;

	/// <summary>
	/// Full size of the foreground, at value 1.
	/// </summary>
	public Vector2 mSize = Vector2.zero;

	[SerializeField] float _rawValue = 1f;

	public float sliderValue
	{
		get
		{
			float val = _rawValue;
			if (numberOfSteps > 1)
			{
				val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return val;
		}
		set { _Set(value, false); }
	}

	public void ForceUpdate()
	{
		_Set(_rawValue, true);
	}

	void Awake()
	{
		if (foreground != null && mSize == Vector2.zero)
		{
			mSize = new Vector2(foreground.localScale.x, foreground.localScale.y);
		}
	}

	void Start()
	{
		_Set(_rawValue, true);
	}

	/// <summary>
	/// Stores the value, resizes the foreground along x (always when forced) and tells the receiver when
	/// the value changed.
	/// </summary>
	void _Set(float input, bool force)
	{
		float before = sliderValue;
		_rawValue = Mathf.Clamp01(input);
		float after = sliderValue;

		if (!force && before == after)
		{
			return;
		}

		if (foreground != null)
		{
			foreground.localScale = new Vector3(mSize.x * after, mSize.y, foreground.localScale.z);
		}

		if (before == after)
		{
			return;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
		}
	}
}
