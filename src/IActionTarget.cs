/// <summary>
/// Takes a BaseAction through ApplyAction and reports the result as a bool.
/// </summary>
public interface IActionTarget
{
    bool ApplyAction(BaseAction action);
}
