/// <summary>
/// Declares one single-method hook per stage; a class implements only the stages it needs, and
/// ContextManager calls each hook during the matching step of Init.
/// </summary>
public interface IServiceStageInit  { void ServiceStageInit(); }
public interface IManagerStageInit  { void ManagerStageInit(); }
public interface IRendererStageInit { void RendererStageInit(); }
public interface IBroadcastStageInit{ void BroadcastStageInit(); }
public interface ILinkStageInit     { void LinkStageInit();  }
public interface IHandlersStageInit  { void HandlersStageInit();  }
public interface IComponentStageInit { void ComponentStageInit(); }
public interface IStartStageInit    { void StartStageInit(); }
