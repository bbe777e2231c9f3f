/// <summary>
/// Receives a BaseAction through Notify and returns a bool.
/// </summary>
public interface IActionListener
{
    bool Notify(BaseAction action);
}
