/*
 * Shows either the money prize box alone or both money and crystals, using indices 0 and 1 in the
 * switched items.
 */
using UnityEngine;

public class UIMoneyCrystalsSwitcher : UISwitcher
{
	public Transform boxPrizeMoney;
	public Transform boxPrizeCrystals;
	
	private Vector3 _boxMoneyBasePosition;
	private Vector3 _boxCrystalsBasePosition;

	public void ActivateMoney()
	{
		// Money shown alone is moved to zero and crystals are hidden; the combined mode restores
		// both base positions.
		boxPrizeMoney.localPosition = Vector3.zero;
		
		SwitchOnExceptOthers( 0 );
	}
	
	public void ActivateMoneyAndCrystals()
	{
		boxPrizeMoney.localPosition = _boxMoneyBasePosition;
	
		Switch( 0, true, true );
		
		boxPrizeCrystals.localPosition = _boxCrystalsBasePosition;
		
		Switch( 1, true, true );
	}
	
	protected override void _InitItems()
	{
		// Base positions must be captured here, before either Activate method moves the boxes.
		_boxMoneyBasePosition    = boxPrizeMoney.localPosition;
		_boxCrystalsBasePosition = boxPrizeCrystals.localPosition;
		
		_switchedItems = new GameObject[]
		{
			boxPrizeMoney.gameObject,
			boxPrizeCrystals.gameObject
		};
	}
}
