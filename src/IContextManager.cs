/*
 * Exposes the eight stage lists, so other code can register objects without depending on the
 * MonoBehaviour itself.
 */
using System.Collections.Generic;

public partial interface IContextManager {
	List<IServiceStageInit> services { get; }
	List<IManagerStageInit> managers { get; }
	List<IRendererStageInit> renderers { get; }
	List<IBroadcastStageInit> broadcast { get; }
	List<ILinkStageInit> links { get; }
	List<IHandlersStageInit> handlers { get; }
	List<IComponentStageInit> components { get; }
	List<IStartStageInit> start { get; }
}
