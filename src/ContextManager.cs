/*
 * Keeps eight ordered lists of objects that take part in staged setup, and runs them one stage at
 * a time. Other code fills the lists through the lazily created properties. Init then calls each
 * registered object's hook, finishing all services before any manager, and so on through to start.
 * On Awake the component registers itself with Service.ContextService.instance. On Start it loads
 * an XML text asset from Resources and hands it to an XMLContextBuilder along with nextContext.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContextManager : MonoBehaviour, IContextManager{
	public Transform context;
	public Transform nextContext;
	
	
	/// <summary>
	/// Each backing field stays null until its property is first read, so a stage with nothing
	/// registered never allocates a list; later reads return the same list, so callers Add to it
	/// directly.
	/// </summary>
	List<IServiceStageInit>  _services;
	

	List<IManagerStageInit>  _managers;

	List<IRendererStageInit> _renderers;

	List<IBroadcastStageInit> _broadcast;

	List<ILinkStageInit> _links;
	
	List<IHandlersStageInit> _handlers;

	List<IComponentStageInit>_components;

	List<IStartStageInit>    _start;

	
	public List<IServiceStageInit> services{
		get{ return _services ?? (_services = new List<IServiceStageInit>()); }
	}
	
	public List<IManagerStageInit> managers{
		get{ return _managers ?? (_managers = new List<IManagerStageInit>()); }
	}

	public List<IRendererStageInit> renderers{
		get{ return _renderers ?? (_renderers = new List<IRendererStageInit>()); } 
	}

	public List<IBroadcastStageInit> broadcast{
		get{ return _broadcast ?? (_broadcast = new List<IBroadcastStageInit>()); } 
	}
	
	public List<ILinkStageInit> links{
		get{ return _links ?? (_links = new List<ILinkStageInit>()); }
	}

	public List<IHandlersStageInit > handlers{
		get{ return _handlers ?? (_handlers = new List<IHandlersStageInit>()); }
	}

	public List<IComponentStageInit> components{
		get{ return _components ?? (_components = new List<IComponentStageInit>()); }
	}
	
	public List<IStartStageInit> start{
		get{ return _start ?? (_start = new List<IStartStageInit>()); }
	}
	
	/// <summary>
	/// The order is fixed, and each loop finishes before the next begins, so a manager's
	/// ManagerStageInit can rely on every service's ServiceStageInit having run; calling Init twice
	/// repeats every hook.
	/// </summary>
	public void Init(){
		InitServices();
        InitManagers();
        InitRenderers();
        InitBroadcast();
        InitLinks();
        InitHandlers();
        InitComponents();
        InitStart();
	}

    public void InitServices(){
        // A null field means the property was never read, so nothing was registered and the stage
        // is skipped.
        if (_services == null)
            return;

        // Hooks run in registration order; adding to this list from inside a hook makes the
        // enumerator throw InvalidOperationException.
        foreach (IServiceStageInit service in _services)
        {
            service.ServiceStageInit();
        }
    }
	public void InitManagers(){
        if (_managers == null)
            return;

        foreach (IManagerStageInit manager in _managers){
            manager.ManagerStageInit();
            
        }
    }

    public void InitRenderers(){
        if (_renderers == null)
            return;

        foreach (IRendererStageInit renderer in _renderers){
            renderer.RendererStageInit();
        }
    }

    public void InitBroadcast(){
        if(_broadcast == null)
            return;

        foreach(IBroadcastStageInit broadcastRequrier in _broadcast){
            broadcastRequrier.BroadcastStageInit();
        }
    }

    public void InitLinks(){
        if(_links == null)
            return;

        foreach(ILinkStageInit linkStageRequirer in _links){
            linkStageRequirer.LinkStageInit();
        }
    }

    public void InitHandlers(){
        if (_handlers == null)
            return;

        foreach (IHandlersStageInit handlersStageRequirer in _handlers)
        {
            handlersStageRequirer.HandlersStageInit();
        }
    }

    public void InitComponents(){
       if(_components == null)
           return;

        foreach(IComponentStageInit component in _components){
            component.ComponentStageInit();    
        }
    }
	
	public void InitStart(){
        if (_start == null)
            return;

        foreach (IStartStageInit startItem in _start)
        {
            startItem.StartStageInit();
        }
		
	}
	
	void Awake(){
		// Runs in Awake so the reference is set before Start runs on scene objects.
		Service.ContextService.instance.contextManager = this;
	}
	
	void Start(){
		
		// Resources.Load gives null when no asset has this name, and the as cast gives null for a
		// non-text asset; both cases fall back to the fixed XML string below.
		TextAsset textDescription = _LoadContextAsset("context_test") as TextAsset;
		
		var xml = textDescription != null ? textDescription.text : @"<GameObject Name=""can't load context.""></GameObject>  ";

		
		XMLContextDescriptor xmlDescr = new XMLContextDescriptor();
		
		xmlDescr.xml = xml;
		
		XMLContextBuilder xmlContextBuilder = new XMLContextBuilder();
		
		xmlContextBuilder.Build(xmlDescr, nextContext);
		
	}
	
	Object _LoadContextAsset(string assetName){
		return Resources.Load(assetName);
	}
	
}
