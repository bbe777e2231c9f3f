/// <summary>
/// Single-method hook for the component init stage.
/// </summary>
public interface IComponentStageInit
{
    void ComponentStageInit();
}
