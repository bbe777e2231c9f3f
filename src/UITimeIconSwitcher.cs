/*
 * Shows exactly one of five boxes: the time box or the basket, can, hoe or soil icon. Each
 * Activate method passes its own index, from 0 to 4.
 */
using UnityEngine;

public class UITimeIconSwitcher : UISwitcher
{	
	public GameObject goTimeBox;
	public GameObject goBasketIconBox;
	public GameObject goCanIconBox;
    public GameObject goHoeIconBox;
    public GameObject goSoilIconBox;
	
	public UILabel labelTime;
	
	public void ActivateTimeBox()
	{	
		SwitchOnExceptOthers( 0 );
	}
	
	public void ActivateBasketIconBox()
	{	
		SwitchOnExceptOthers( 1 );
	}	
	
	public void ActivateCanIconBox()
	{	
		SwitchOnExceptOthers( 2 );
	}		

    public void ActivateHoeIconBox()
    {
        SwitchOnExceptOthers(3);
    }

    public void ActivateSoilIconBox()
    {
        SwitchOnExceptOthers(4);
    }	
	
	/// <summary>
	/// The array order must match those indices; reordering it would make each Activate method show
	/// a different box.
	/// </summary>
	protected override void _InitItems()
	{
		_switchedItems = new GameObject[]
		{
			goTimeBox,
			goBasketIconBox,
			goCanIconBox,
            goHoeIconBox,
            goSoilIconBox
		};
	}
}
