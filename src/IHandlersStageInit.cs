/// <summary>
/// Single-method hook for the handlers init stage.
/// </summary>
public interface IHandlersStageInit
{
    void HandlersStageInit();
}
