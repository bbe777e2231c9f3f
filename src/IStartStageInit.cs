/// <summary>
/// Single-method hook for the start init stage.
/// </summary>
public interface IStartStageInit
{
    void StartStageInit();
}
