/// <summary>
/// Target whose checks return false for every action, so BaseAction.Apply on it always returns
/// false.
/// </summary>
public class ActionTarget
{
	public ActionTarget ()
	{
	}
	
	public bool CanApplyAction (BaseAction action)
	{
		return false;
	}
	
	public bool ApplyAction (BaseAction action)
	{
		return false;
	}
}
