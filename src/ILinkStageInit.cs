/// <summary>
/// Single-method hook for the link init stage.
/// </summary>
public interface ILinkStageInit
{
    void LinkStageInit();
}
