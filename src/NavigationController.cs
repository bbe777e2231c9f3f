/*
 * Registers itself as GameService's navigation controller in Awake, and again at the service init
 * stage, which InitContext queues with ContextService from Start.
 */
using UnityEngine;
using Service;

public class NavigationController : MonoBehaviour, IServiceStageInit
{
	private bool _initComponent = ContextService.dev;
	
	private void Awake()
	{
		GameService.instance.navigationController = this;
	}
	
	private void Start()
	{
		InitContext();
	}
	
	public void InitContext()
	{
		_InitContext();
	}
	
	private void _InitContext()
	{
		ContextService.instance.AddStage((IServiceStageInit)this);
	}
	
	public void ServiceStageInit()
	{
		GameService.instance.navigationController = this;
	}
}
