/// <summary>
/// Single-method hook for the renderer init stage.
/// </summary>
public interface IRendererStageInit
{
    void RendererStageInit();
}
