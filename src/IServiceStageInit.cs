/// <summary>
/// Single-method hook for the service init stage.
/// </summary>
public interface IServiceStageInit
{
    void ServiceStageInit();
}
