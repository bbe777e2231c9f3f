/*
 * Stores an action descriptor, and its ExecuteAction returns false for every action it is given.
 */
using UnityEngine;

public class ActionProvider : IActionProvider
{
	private Actuator _holderActuator;
	private ActionDescriptor _providedActionDescriptor;
	
	public ActionProvider ()
	{
	}
	
	public ActionDescriptor ProvidedActionDescriptor {
		get {
			return _providedActionDescriptor;
		}
		set {
			_providedActionDescriptor = value;
		}
	}
	
	public bool ExecuteAction(BaseAction action)
	{
		return false;
	} 
}
