using UnityEngine;

/// <summary>
/// Holds provider, target and listener references, with no behaviour of its own.
/// </summary>
public class _ActionController : EventDispatcher, IActionProvider, IActionTarget
{
	public IActionProvider actionProvider;
	public IActionTarget actionTarger;
	public IActionListener actionListener;
	
	public _ActionController ()
	{
		
	}
	
	public bool ExecuteAction(BaseAction action)
	{
		if (actionProvider != null)
		{
			return actionProvider.ExecuteAction(action);
		}
		
		return false;
	}
	
	public bool ApplyAction(BaseAction action)
	{
		if (actionTarger != null)
		{
			return actionTarger.ApplyAction(action);
		}
		
		return false;
	}

}
