/*
 * Shows timer progress as a slider fraction, set to 100 steps at each start, and activates the
 * background and foreground only while the timer view is initialised.
 */
using UnityEngine;

public class SliderTimeController : TimeController
{
	public UISlider slider;
	public GameObject goBackground;
	public GameObject goForeground;
	
	public override void UpdateView ()
	{
		// Example: 30 of 60 gives 0.5; timeCounter is clamped to endValue, so the value never goes
		// above 1.
		slider.sliderValue = timeCounter/endValue;
	}
	
	protected override void _CustomInitTimer ()
	{
		slider.numberOfSteps = 100;
	}

	protected override void _CustomInitView (bool inited)
	{
		base._CustomInitView(inited);
		
		goBackground.SetActiveRecursively(inited);
		goForeground.SetActiveRecursively(inited);
	}
}
