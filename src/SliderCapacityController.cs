/*
 * Shows a count spread across a row of sliders, each holding up to maxCapacityPerSlider units.
 * Init sizes the sliders for a capacity: full sliders first, then one sized to the remainder, and
 * it hides the rest. SetValue then fills them for a current count, and it does nothing until Init
 * has succeeded. SliderData ties each slider to its tiled background and shows or hides it.
 */
using UnityEngine;

[System.Serializable]
public class SliderData
{
	public UISlider slider;
	public Transform background;
	
	[HideInInspector]
	public bool _visible = true;
	
	public bool visible
	{
		get 
		{
			return _visible;
		}
		set
		{
			_visible = value;
			if(slider != null)
			{
				// Visibility is applied by activating or deactivating the slider's whole object
				// tree.
				slider.gameObject.SetActiveRecursively(_visible);
			}
		}
	}
	
	public Vector2 backgroundTileSize = new Vector2(7, 7);	// symplified size of tile background (only by X)	
}

public class SliderCapacityController : MonoBehaviour
{
	public SliderData[] sliders;
	
	public int maxCapacityPerSlider = 5;
	
	[HideInInspector]
	public bool _inited;
	
	public bool inited
	{
		get
		{
			return _inited;	
		}	
	}
	
	public bool Init(int count)
	{
		if(sliders == null || sliders.Length == 0)
		{
			return _inited = false;
		}

		// A zero capacity would make the division below throw, so it falls back to 5.
		if(maxCapacityPerSlider == 0)
		{
			maxCapacityPerSlider = 5;	
		}
		
		// Example: count 12 with capacity 5 gives two full sliders and a third of 2 units, and any
		// later sliders are hidden. When the count divides evenly, the slider at index fullSliders
		// is still shown, sized to 0.
		int fullSliders = count/maxCapacityPerSlider;
		int remainder = count%maxCapacityPerSlider;
		
		_inited = true;
		
		for(int i = 0, n = sliders.Length; i < n; i++)
		{
			if(sliders[i] == null)
			{
				Debug.LogError(string.Format("[SliderCapacityCOntroller.Init] slider[{0}] is null", i));
				// A null entry makes Init return false, but the remaining sliders are still set
				// up.
				_inited = false;
				continue;
			}
			
			if(i < fullSliders)
			{
				_InitSlider(i, maxCapacityPerSlider, true);
			}
			else if(i == fullSliders)
			{
				_InitSlider(i, remainder, true);
			}
			else
			{
				_InitSlider(i, 0, false);
			}
		}
		
		return _inited;
	}
	
	public void SetValue(int count)
	{
		if(!inited)
		{
			return;
		}
		
		// Fills the first fullSliders sliders and sets the next one partly. With 5 per slider and
		// count 7, slider 0 is full and slider 1 is at 2 units.
		int fullSliders = count/maxCapacityPerSlider;
		int remainder = count%maxCapacityPerSlider;

		for(int i = 0; i < fullSliders && i < sliders.Length; i++)
		{
			_SetValue(i, maxCapacityPerSlider);	
		}
		
		if(fullSliders < sliders.Length)
		{
			_SetValue(fullSliders, remainder);
		}
	}
	
	void _InitSlider(int index, int indexValue, bool visible)
	{
		SliderData sliderData = sliders[index];
		
		UISlider slider = sliderData.slider;
		if(slider == null)
		{
			Debug.LogError(string.Format("[SliderCapacityController._InitSlider] slider is null"));
			return;
		}
		
		sliderData.visible = visible;
		
		if(!visible)
		{
			return;	
		}
		
		Vector3 backgroundScale = sliderData.background.localScale;
		
		// The background width grows with capacity; at tile size 7, a 5-unit slider is 35 wide.
		backgroundScale.x = sliderData.backgroundTileSize.x * indexValue;
		
		sliderData.background.localScale = backgroundScale;
		
		slider.mSize = sliderData.background.localScale;
		
		// There is one step per unit plus the empty position, so a 5-unit slider has 6 steps, from
		// 0 to 5.
		slider.numberOfSteps = indexValue + 1;
		
		_SetValue(index, 0);
		
		slider.ForceUpdate();
	}
	
	void _SetValue(int index, int indexValue)
	{
		SliderData sliderData = sliders[index];
		int steps = sliderData.slider.numberOfSteps - 1;
		// Example: with 6 steps, 2 units give 2/5 = 0.4. A single-step slider of zero capacity is
		// set to 0 to avoid dividing by zero.
		sliders[index].slider.sliderValue = steps > 0 ? System.Convert.ToSingle(indexValue)/steps : 0f;
	}
}
