/*
 * Shows how many completions a condition state still needs as a slider that empties as
 * timesCounter rises. Setup sizes the slider and background at 7 units per required completion,
 * with one step per possible count, then sets the value. In dev mode Awake and Start do this;
 * otherwise the link and component stage methods that InitContext registers do.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/Guis/Controllers/Slider Data Controller")]
public class SliderDataController : MonoBehaviour, ILinkStageInit, IComponentStageInit
{
	public UISlider slider;
	public Transform background;

	private ConditionState _state;

	private void OnUpdateSliderData()
	{
		if (this.slider == null)
		{
			Debug.LogWarning("[SliderDataController.OnUpdateSliderData] slider := null");
			return;
		}

		// Remaining over required: with 5 to complete and 2 done, the value is 3/5 = 0.6.
		this.slider.sliderValue = System.Convert.ToSingle(this._state.countOfTimesToComplete - this._state.timesCounter) / this._state.countOfTimesToComplete;
	}

	private void OnResetTimesCounter()
	{
		if (this.slider != null)
		{
			this.slider.sliderValue = this._state.countOfTimesToComplete;
		}
	}

	void Awake()
	{
		if (!ContextService.dev)
		{
			return;
		}

		this._state = this.GetComponent<ConditionState>();
	}

	void Start()
	{
		if (!ContextService.dev)
		{
			return;
		}

		// One step for each possible remaining count, 0 through countOfTimesToComplete.
		this.slider.numberOfSteps = this._state.countOfTimesToComplete + 1;

		this.slider.mSize = new Vector2(7 * this._state.countOfTimesToComplete, 7);

		// The foreground width follows what remains, 7 * (5 - 2) = 21 units against a background
		// of 7 * 5 = 35.
		this.slider.foreground.localScale = new Vector3(7 * (this._state.countOfTimesToComplete - this._state.timesCounter), 7f, 0f);
		this.background.localScale = new Vector3(7 * this._state.countOfTimesToComplete, 7f, 0f);

		this.OnUpdateSliderData();
	}
	#region IContextStage implementation

	public void InitContext()
	{
		this._InitContext();
	}

	private void _InitContext()
	{
		ContextService.instance.AddStage<ILinkStageInit>(this);
		ContextService.instance.AddStage<IComponentStageInit>(this);
	}

	#endregion

	#region ILinkStageInit implementation

	public void LinkStageInit()
	{
		this._state = this.GetComponent<ConditionState>();
	}

	#endregion
	
	#region IComponentStageInit implementation

	public void ComponentStageInit()
	{
		// Same layout as Start, for the staged init path.
		this.slider.numberOfSteps = this._state.countOfTimesToComplete + 1;

		this.slider.mSize = new Vector2(7 * this._state.countOfTimesToComplete, 7);

		this.slider.foreground.localScale = new Vector3(7 * (this._state.countOfTimesToComplete - this._state.timesCounter), 7f, 0f);
		this.background.localScale = new Vector3(7 * this._state.countOfTimesToComplete, 7f, 0f);

		this.OnUpdateSliderData();
	}

	#endregion
}
