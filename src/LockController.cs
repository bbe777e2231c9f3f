using UnityEngine;

public partial class LockController: MonoBehaviour, ILinkStageInit, IHandlersStageInit {
	
	#region EDITOR_VARIABLES
	
	public MouseDispatcher			inputDispatcher;
	public ActionController			actionController;
	public BuyKeyDialogDefinition	dialog;
	public Lot						lot;
	public bool						dialogOpened;
	
	#endregion
	
	private const string			DIALOG_PREFAB = "gui.dialog.prefab";
	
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
	
	/// <summary>
	/// A left click on the lock opens one dialog at a time for the key's shop lot: while that lot
	/// is locked it names the quest that unlocks it, otherwise it offers the key at its price.
	/// </summary>
	private void ClickHandler(int mBtnIndex)
	{
		if (mBtnIndex != 0 || dialogOpened)
			return;
		
		_shopLot = Service.ShopService.instance.shopManager.FindLot(lot.objectType, lot);
		if (_shopLot == null)
			return;
		
		dialogOpened = true;
		if (_shopLot.lockedLot)
		{
			dialog.SetupCompleteQuestStatement();
		}
		else
		{
			dialog.price = _shopLot.price;
			dialog.currencyType = _shopLot.currency;
			dialog.SetupBuyKeyQuestion();
		}
		_ShowDialog();
	}
	
	/// <summary>
	/// Builds the dialog the definition describes. Ok buys the key when the dialog offers it, and
	/// either button closes it.
	/// </summary>
	private void _ShowDialog()
	{
		GameObject go = Service.ResourcesService.instance.resourceManager.LoadFromResources(DIALOG_PREFAB) as GameObject;
		if (dialog.parent != null)
		{
			go.transform.parent = dialog.parent;
		}
		go.transform.position = dialog.dialogPosition;
		
		Dialog d = go.GetComponent<Dialog>();
		d.type = dialog.dialogType;
		d.text.text = dialog.text;
		d.text.transform.localPosition = dialog.textPosition;
		d.text.transform.localScale = dialog.textScale;
		// The price text carries the currency's "$code$" (SpecialSymbols.GetSpecialCode), which
		// Process turns into spaces and an icon sprite in the label.
		SpecialSymbols.instanse.Process(d.text);
		d.dialogBackground.spriteName = dialog.dialogBackgroundSpriteName;
		d.dialogBackground.transform.localScale = dialog.dialogBackgroundScale;
		
		// A button the definition does not list stays hidden.
		d.okButton.SetActiveRecursively(false);
		d.cancelButton.SetActiveRecursively(false);
		foreach (ButtonDefinition button in dialog.buttons)
		{
			bool ok = button.type == ButtonTypes.Ok;
			GameObject goButton = ok ? d.okButton : d.cancelButton;
			UILabel label = ok ? d.textOk : d.textCancel;
			goButton.SetActiveRecursively(true);
			goButton.transform.localPosition = button.position;
			label.text = button.text;
			label.transform.localScale = button.textScale;
		}
		
		if (dialog.dialogType == DialogType.Ok_Cancel_Dialog)
		{
			d.onDialogOk = delegate { BuyKey(); };
		}
		else
		{
			d.onDialogOk = delegate { CancelClick(); };
		}
		d.onDialogCancel = delegate { CancelClick(); };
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
