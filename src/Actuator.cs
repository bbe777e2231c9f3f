/*
 * Keeps a list of the actions an object can perform. Null actions are skipped on add, and
 * RemoveAction reports whether the action was found.
 */
using System.Collections.Generic;
using UnityEngine;

public class Actuator : BaseBehaviour
{
	private List<BaseAction> _availableActions = new List<BaseAction> ();
	
	public Actuator ()
	{
	}
	
	public virtual void AddAction (BaseAction action)
	{
		if (action != null)
			_availableActions.Add (action);
	}
	
	public virtual bool RemoveAction (BaseAction action)
	{
		return _availableActions.Remove (action);
	}
	
}
