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

	/// <summary>
	/// The stored value, snapped to the nearest of the steps when there are steps.
	/// </summary>
	public float sliderValue
	{
		get
		{
			int gaps = numberOfSteps - 1;
			return (gaps > 0) ? Mathf.Round(_rawValue * gaps) / gaps : _rawValue;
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
		float old = sliderValue;
		_rawValue = Mathf.Clamp01(input);
		bool changed = sliderValue != old;
		if ((force || changed) && foreground != null)
		{
			foreground.localScale = new Vector3(mSize.x * sliderValue, mSize.y, foreground.localScale.z);
		}
		if (changed && eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, sliderValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}
