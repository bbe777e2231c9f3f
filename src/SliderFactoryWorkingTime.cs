/*
 * Fills the slider on the same object with a recipe factory's working progress: the counter over
 * the model's total working time, redrawn each time the model reports a change. In dev mode Awake
 * finds the slider, subscribes to the model if one is set, and resets the slider to 0 with 100
 * steps. Otherwise the three stage methods that InitContext registers do these steps.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/Guis/Controllers/Slider Factory Working Time")]
public class SliderFactoryWorkingTime : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{
	public RecipeFactoryDataModel factoryDataModel;

	private UISlider _slider;
	
	private Transform _cachedTransform = null;
	/// <summary>
	/// Looks up transform once and reuses the cached reference afterwards.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (this._cachedTransform == null)
			{
				this._cachedTransform = this.transform;
			}
			
			return this._cachedTransform;
		}
	}

	private void _WorkingTimeCounterChangedHandler(RecipeFactoryDataModel model, float oldValue, float newValue)
	{
		// A counter of 3 with a workingTime of 12 gives 0.25.
		this._slider.sliderValue = newValue / model.workingTime;
	}

	void Awake()
	{
		if (!ContextService.dev)
		{
			return;
		}

		this._slider = this.GetComponent<UISlider>();

		// With no model assigned, the slider stays at 0.
		if (this.factoryDataModel != null)
		{
			this.factoryDataModel.onWorkingTimeCounterChanged += this._WorkingTimeCounterChangedHandler;
		}

		this._slider.sliderValue = 0f;
		this._slider.numberOfSteps = 100;
	}

	void Start ()
	{
	
	}

	#region IContextStage implementation

	public void InitContext()
	{
		this._InitContext();
	}

	private void _InitContext()
	{
		ContextService.instance.AddStage<ILinkStageInit>(this);
		ContextService.instance.AddStage<IHandlersStageInit>(this);
		ContextService.instance.AddStage<IComponentStageInit>(this);
	}

	#endregion

	#region ILinkStageInit implementation

	public void LinkStageInit()
	{
		this._slider = this.GetComponent<UISlider>();
	}

	#endregion

	#region IHandlersStageInit implementation

	public void HandlersStageInit()
	{
		if (this.factoryDataModel != null)
		{
			this.factoryDataModel.onWorkingTimeCounterChanged += this._WorkingTimeCounterChangedHandler;
		}
	}

	#endregion

	#region IComponentStageInit implementation

	public void ComponentStageInit()
	{
		this._slider.sliderValue = 0f;
		this._slider.numberOfSteps = 100;
	}

	#endregion	
}
