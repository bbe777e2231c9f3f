/*
 * Base for actions that are given a provider when built, apply themselves to an ActionTarget and
 * then have that provider execute them. ActionDescriptor carries no data.
 */
using UnityEngine;

public class ActionDescriptor
{
	public ActionDescriptor ()
	{
	}
}


public abstract class BaseAction
{
	private ActionProvider _actionProvider;
	private ActionDescriptor _providedActionDescriptor;
	
	public BaseAction (ActionProvider actionProvider)
	{
		_actionProvider = actionProvider;
	}
	
	public ActionDescriptor ProvidedActionDescriptor {
		get {
			return _providedActionDescriptor;
		}
		set {
			_providedActionDescriptor = value;
		}
	}
	
	public virtual bool Apply (Actuator actuator, ActionTarget actionTarget)
	{
		// The && stops early, so ApplyAction runs only after CanApplyAction agrees; the provider's
		// result does not affect what Apply returns.
		if (actionTarget.CanApplyAction(this) && actionTarget.ApplyAction(this)) {
			_actionProvider.ExecuteAction(this);
			return true;
		}
		return false;
	}
}
