/*
 * Shows exactly one of the slider box, can icon box or haulm icon box; the Activate methods pass
 * indices 0, 1 and 2, which match the array order built in _InitItems.
 */
using UnityEngine;

public class UISliderIconSwitcher : UISwitcher
{
	public GameObject goSliderBox;
	public GameObject goCanIconBox;
	public GameObject goHaulmIconBox;
		
    public UISlider   slider;
	
	public void ActivateSliderBox()
	{	
		SwitchOnExceptOthers( 0 );
	}
	
	public void ActivateCanIconBox()
	{	
		SwitchOnExceptOthers( 1 );
	}	
	
	public void ActivateHaulmIconBox()
	{	
		SwitchOnExceptOthers( 2 );
	}
	
	protected override void _InitItems()
	{		
		_switchedItems = new GameObject[]
		{
			goSliderBox,
			goCanIconBox,
			goHaulmIconBox
		};
	}
}
