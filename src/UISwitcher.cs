/*
 * Base for switchers that toggle a fixed array of GameObjects by index; subclasses fill
 * _switchedItems in _InitItems, which Awake calls.
 */
using UnityEngine;

public class UISwitcher : MonoBehaviour
{	
	protected GameObject[] _switchedItems;
	
	/// <summary>
	/// Activates the item at index and deactivates the rest, calling SetActive only where the state
	/// differs; an index out of range turns them all off.
	/// </summary>
	public void SwitchOnExceptOthers( int index )
	{		
		for( int i = 0; i < _switchedItems.Length; ++i )
		{
			bool switchState = false;
			if( i == index )
			{
				switchState = true;
			}
			
			if( switchState != _switchedItems[i].activeSelf )
				_switchedItems[i].SetActive( switchState );
		}		
	}	
	
	/// <summary>
	/// With changedOnly false, SetActive is called even when the item is already in that state.
	/// </summary>
	public void Switch( int index, bool state, bool changedOnly )
	{
		if( changedOnly && state != _switchedItems[index].activeSelf )
		{
			_switchedItems[index].SetActive( state );
		}
		else if( !changedOnly )
		{
			_switchedItems[index].SetActive( state );
		}
	}

	protected virtual void _InitItems(){}
	
	//  ---------------  Unity Methods  ---------------  //

	void Awake()
	{
		_InitItems();
	}
}
