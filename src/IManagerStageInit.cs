/// <summary>
/// Single-method hook for the manager init stage.
/// </summary>
public interface IManagerStageInit
{
    void ManagerStageInit();
}
