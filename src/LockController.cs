using UnityEngine;

public partial class LockController: MonoBehaviour, ILinkStageInit, IHandlersStageInit {
	
	#region EDITOR_VARIABLES
	
	public MouseDispatcher			inputDispatcher;
	public ActionController			actionController;
	public BuyKeyDialogDefinition	dialog;
	public Lot						lot;
	public bool						dialogOpened;
	
	#endregion
	
	private ShopLot					_shopLot;
	
	#region METHODS
	
	private void AddHandlers()
	{
		inputDispatcher.onClick += ClickHandler;
	}
	
	private void RemoveHandlers()
	{
		inputDispatcher.onClick -= ClickHandler;
	}
	
	/// <summary>
	/// Buy first, then install the lot's tool on this controller. The roof cells are reset and the
	/// field items refreshed only if the install succeeds. A failed purchase changes nothing else.
	/// </summary>
	private void BuyKey()
	{
		// Cleared before buying, so the dialog counts as closed whether or not the purchase
		// succeeds.
		dialogOpened = false;
		
		if (_shopLot.Buy()) {
			if (actionController.ApplyAction(new AvailableAction(Service.ActionTypes.InstallTool, _shopLot.lot.toolType, Service.ToolTypes.None), null)) {
				Debug.Log("Install " + _shopLot.lot.toolType.ToString() + " successful");
				
				Service.GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField.Reset(RawGField.GameCellType.Roof);
				Service.GFieldService.instance.gFieldController.UpdateGFieldItems();
			}
		}
	}
	
	private void CancelClick()
	{
		dialogOpened = false;
	}
	
	#endregion
	
	#region MONOBEHAVIOUR
	
	
	protected void Awake()
	{		
		// Outside the dev context Awake and Start do nothing. There the links and handlers come
		// from LinkStageInit and HandlersStageInit, staged through ContextService.
		if (!Service.ContextService.dev)
			return;
		
		if (inputDispatcher == null)
		{
			inputDispatcher = GetComponent<MouseDispatcher>();
		}
		
		if (actionController == null)
		{
			actionController = GetComponent<ActionController>();
		}
		
		if (dialog == null)
		{
			dialog = GetComponent<BuyKeyDialogDefinition>();
		}
	}
	
	protected void Start()
	{
		if (!Service.ContextService.dev)
			return;
		
		AddHandlers();
	}
	
	protected void OnDestroy()
	{
		RemoveHandlers();
	}
	
	#endregion
	
	#region IHANDLERSSTAGEINIT
	
	public void InitContext()
	{
		_InitContext();
	}
	
	private void _InitContext()
	{
		// Registered once under each interface, so the link stage and the handler stage run
		// separately. The casts pick the AddStage overload.
		Service.ContextService.instance.AddStage((ILinkStageInit)this);
		Service.ContextService.instance.AddStage((IHandlersStageInit)this);
	}
	
	public void LinkStageInit()
	{
		if (inputDispatcher == null)
		{
			inputDispatcher	= GetComponent<MouseDispatcher>();
		}

		if (actionController == null)
		{
			actionController = GetComponent<ActionController>();
		}

		if (dialog == null)
		{
			dialog = GetComponent<BuyKeyDialogDefinition>();
		}
	}
	
	public void HandlersStageInit()
	{
		AddHandlers();
	}
	
	#endregion
}
