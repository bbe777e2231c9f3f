/*
 * Turns child objects on or off by index and keeps each wanted state in a parallel array. While
 * the component is disabled, Switch only records states, and OnEnable replays them with force.
 * Subclasses fill _switchedItems in _InitItems, which _Init runs once before _InitStates sizes the
 * state array.
 */
using UnityEngine;

public class UISwitcher : MonoBehaviour 
{
	#region Protected Properties
	protected GameObject[] _switchedItems;
	protected bool[] _states;
	#endregion

	#region Private Properties
	private bool _inited;
	private bool _active = true;
	#endregion 
	
	#region Public Methods
	public void Switch(int index, bool switchOn, bool force = false) 
	{
		if(!_ValidateItem(index))
			return;
		
		if(_active)
		{
	 		// SetActiveRecursively is skipped when the state already matches, unless force is set.
	 		if(_states[index] != switchOn || force)
				_switchedItems[index].SetActiveRecursively(switchOn);
		}
		
		// This is recorded even while inactive, so UpdateStates can apply it later.
		_states[index] = switchOn;
	}
	
	public void SwitchOnExceptOthers(int index)
	{
		if(_switchedItems == null)
			return;
		
		for(int i=0; i<_switchedItems.Length; i++)
		{
			if(i == index)
				Switch(i, true);
			else
				Switch(i, false);
		}
	}
	
	public void UpdateStates(bool force = false)
	{
		if(!_inited || _states == null)
			return;
		for(int i=0; i<_states.Length; i++)
			Switch(i, _states[i], force);
	}
	#endregion
	
	#region Protected Methods
	
	protected bool _ValidateItem(int index)
	{
		if(_switchedItems == null || _switchedItems.Length == 0)
			return false;
		
		if(index >= _switchedItems.Length || index < 0)
			return false;
		
		if( _switchedItems[index] == null)
			return false;
		
		return true;
	}

	protected virtual void _InitItems()
	{
	}

	protected void _InitStates()
	{
		// States start all false; a null or empty item list leaves _states null, so UpdateStates
		// does nothing.
		if(_switchedItems != null && _switchedItems.Length > 0)
			_states = new bool[_switchedItems.Length];
	}
	#endregion
	
	#region Initialization
	
	protected void _Init() 
	{
		if(_inited)
			return;
		
		_InitItems();
		_InitStates();
		
		_inited = true;
	}
	#endregion

	#region MonoBehaviour USPointResult tems
	private void OnEnable()
	{
		_Init();
		_active = true;
		UpdateStates(true);
	}

	private void OnDisable()
	{
		_active = false;
	}
	
	#endregion

	#region Unity events
	private void Awake() 
	{
		_Init();
	}
	#endregion
}
