/*
 * Forwards action execution to its actionProvider and action application to its actionTarger.
 */
using UnityEngine;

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
		return actionProvider.ExecuteAction(action);
	}
	
	public bool ApplyAction(BaseAction action)
	{
		return actionTarger.ApplyAction(action);
	}

}
