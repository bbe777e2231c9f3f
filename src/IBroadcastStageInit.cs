/// <summary>
/// Single-method hook for the broadcast init stage.
/// </summary>
public interface IBroadcastStageInit
{
    void BroadcastStageInit();
}
