/*
 * Shows how full a tool is as a slider sized at 7 units per unit of capacity, and rebuilds the
 * layout whenever the tool's capacity no longer matches the step count. The tool's update event
 * redraws the value, and Update repaints the slider and background sprite after the slider moves.
 * In dev mode Awake and Start set this up; otherwise the link, handler and component stage methods
 * that InitContext registers do.
 */
using UnityEngine;

using Service;
using System;

[AddComponentMenu("Game/Guis/Controllers/Tool Slider Data Controller")]
public class ToolSliderDataController : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit
{
	public UISlider slider;
	public Transform background;
	
	private ITool _tool;
	private Vector3 _sliderPos;
	private UISprite _spriteBackground;

	private void OnUpdateSliderData()
	{
		if (this.slider == null)
		{
			Debug.LogWarning("[SliderDataController.OnUpdateSliderData] slider := null");
			return;
		}

		// Capacity n needs n + 1 steps, so a mismatch means the capacity has changed: a tool grown
		// from 4 to 6 is resized to 42 units before the value 3/6 = 0.5 is set.
		if (this.slider.numberOfSteps != this._tool.capacity + 1)
		{
			this._ReinitSlider();
		}

		this.slider.sliderValue = System.Convert.ToSingle(this._tool.filled) / this._tool.capacity;

	this.slider.ForceUpdate();
	}

	private void OnResetTimesCounter()
	{
		if (this.slider != null)
		{
			this.slider.sliderValue = this._tool.capacity;
		}
	}

	private void _ReinitSlider()
	{
		this.slider.numberOfSteps = this._tool.capacity + 1;
		this.slider.mSize = new Vector2(7 * this._tool.capacity, 7);
		this.slider.foreground.localScale = new Vector3(7 * this._tool.capacity, 7f, 1);
		this.background.localScale = new Vector3(7 * this._tool.capacity, 7f, 0);
	}

	void Awake()
	{
		if (!ContextService.dev)
		{
			return;
		}
		
		this._tool = this.GetComponent<Tool>();

		if (this.background != null)
		{
			this._spriteBackground = this.background.gameObject.GetComponent<UISprite>();
		}
	}

	void Start()
	{
		if (!ContextService.dev)
		{
			return;
		}

		this._tool.onUpdateSliderData += this.OnUpdateSliderData;

		// Stored so Update can tell when the slider moves.
		this._sliderPos = this.slider.transform.position;

		this._ReinitSlider();
		this.OnUpdateSliderData();
	}

	void Update()
	{
		// Redraws only after the slider has moved since the last check, then stores the new
		// position.
		if (!Vector3Extensions.Compare(this._sliderPos, this.slider.transform.position))
		{
			this._sliderPos = this.slider.transform.position;

			this.slider.ForceUpdate();
			if (this._spriteBackground != null)
			{
				this._spriteBackground.MarkAsChanged();
			}
		}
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
		this._tool = this.GetComponent<Tool>();

		if (this.background != null)
		{
			this._spriteBackground = this.background.gameObject.GetComponent<UISprite>();
		}
	}

	#endregion

	#region IHandlersStageInit implementation

	public void HandlersStageInit()
	{
		this._tool.onUpdateSliderData += this.OnUpdateSliderData;
	}

	#endregion

	#region IComponentStageInit implementation

	public void ComponentStageInit()
	{
		this._sliderPos = this.slider.transform.position;

		this._ReinitSlider();
		this.OnUpdateSliderData();
	}

	#endregion
}
