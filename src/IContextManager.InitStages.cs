public partial interface IContextManager
{
    /// <summary>
    /// Each of these eight stages has a matching one-method interface, such as IServiceStageInit.
    /// </summary>
    void InitServices();
    void InitManagers();
    void InitRenderers();
    void InitBroadcast();
    void InitLinks();
    void InitHandlers();
    void InitComponents();
    void InitStart();
}
