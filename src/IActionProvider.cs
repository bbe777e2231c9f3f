/// <summary>
/// Runs a BaseAction through ExecuteAction and reports the outcome as a bool.
/// </summary>
public interface IActionProvider
{
    bool ExecuteAction(BaseAction action);
}
