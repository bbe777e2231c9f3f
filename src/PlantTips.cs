/*
 * A plant tip showing the title, the basket sell price, and either the tool icon for the next
 * action or a ripening countdown. Init sets the title and price and runs _RipeSetup. AddHandlers
 * and RemoveHandlers attach and detach the duration and action handlers, which ignore events while
 * hidden. plant.DEVExp selects the data source: the plant model's state manager, polled every
 * frame in Update while shown, or the action controller's state manager with its cached ripe
 * state.
 */
using Service;
using UnityEngine;

/// <summary>
/// Pairs an available action with an atlas and sprite name; [Serializable] lets Unity show and save
/// it in the inspector.
/// </summary>
[System.Serializable]
public class ActionIcon
{
	public AvailableAction action;
	public UIAtlas atlas;
	public string spriteName;
}

// ==================================================================================== //
public class PlantTips : GOTips
{
    public UILabel labelTitle;
    
    public UISprite spriteIcon;

	public UITimeIconSwitcher swStatus;
	public UILabel	labelPriceValue;

	private PlantDataModel _model;
    
	private ProductSellDescriptor	_cachedSellDescriptor;
	
	private float _waterValue;
	/// <summary>
	/// A negative value means no ripe time, and the label then shows "--/--".
	/// </summary>
	private float _ripeTime				= -1f;
	// ------------------------------------------------------------------------------------ //
	/// <summary />
	public override GODataModel model
	{
		get
		{
			return _model;
		}
		set
		{
			_model = value as PlantDataModel;
			Init();
		}
	}
	// ------------------------------------------------------------------------------------ //
	public override void ShowTips()
	{
		base.ShowTips();
		SetupComponents();
	}
	// ------------------------------------------------ //
	public void SetupComponents()
	{
		// Does nothing while hidden; ShowTips calls it after base.ShowTips, so the box is chosen
		// once the tip is shown.
		if (!isShown) return;

		AvailableAction action = null;
		
		if (_model.plant.DEVExp)
		{
			BaseState state = _model.plant.model.stateManager.currentState;
			if (state != null)
			{
				action = state.runtimeData.availableAction;
			}
		}
		else
		{
			action = _model.action;
		}
		
		if (action != null)
		{
			// Hoe, Can, Basket and Soil each show their own icon box and return. Any other tool
			// type, or no action, falls through to the time box.
			switch (action.toolType)
			{
			case ToolTypes.Hoe:
				swStatus.ActivateHoeIconBox();
				return;
			case ToolTypes.Can:
				swStatus.ActivateCanIconBox();
				return;
			case ToolTypes.Basket:
				swStatus.ActivateBasketIconBox();
				return;
			case ToolTypes.Soil:
				swStatus.ActivateSoilIconBox();
				return;
			}
		}
		
		swStatus.ActivateTimeBox();
	}

	// ==================================================================================== //
	public override void Init()
	{
		base.Init();
		labelTitle.text = _model.title;
		
		_cachedSellDescriptor = Service.ShopService.instance.priceManager.FindSellDescriptor(ToolTypes.Basket, _model.plant.fruit);
		// When no sell descriptor is found, the price label keeps its previous text.
		if (_cachedSellDescriptor != null)
		{
			// For a fractional numeric price, Convert.ToInt32 rounds to the nearest whole number
			// instead of truncating, so 12.6 shows as 13.
			labelPriceValue.text = System.Convert.ToInt32(_cachedSellDescriptor.price).ToString();
		}
		
		spriteIcon.atlas = null;
			
		_RipeSetup();
	}
	// ------------------------------------------------------------------------------------ //
	public override void AddHandlers()
	{
		_model.onDurationChanged += DurationChangedHandler;
		_model.onActionChanged += ActionChangedHandler;
	}
	// ------------------------------------------------------------------------------------ //
	public override void RemoveHandlers()
	{
		_model.onDurationChanged -= DurationChangedHandler;
		_model.onActionChanged -= ActionChangedHandler;
	}

	// ------------------------------------------------------------------------------------ //
	protected override void _UpdateView()
	{
		base._UpdateView();
		_UpdateRipeTimeView();
		SetupComponents();
	}
	// ------------------------------------------------------------------------------------ //
	private void _UpdateRipeTimeView()
	{
		if (_ripeTime >= 0f)
		{
			swStatus.labelTime.text = GuiManager.timeToString2(_ripeTime);
		}
		else
		{
			swStatus.labelTime.text = "--/--";
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void _UpdateWaterView()
	{
	}
	// ------------------------------------------------------------------------------------ //
	private void WaterCounterChangedHandler(PlantDataModel model, float oldValue, float newValue)
	{
		if (!isShown) return;
		
		_waterValue = newValue;
		if (!isShown)
		{
			modified = true;
			return;
		}
		_UpdateWaterView();
	}
	// ------------------------------------------------------------------------------------ //
	private void DurationChangedHandler(PlantDataModel model, float oldValue, float newValue)
	{
		if (!isShown) return;
		
		_RipeSetup();
		// A change to or from -1 can switch between the icon box and the time box, so the box
		// choice is redone; other changes only update the countdown.
		if (newValue.Equals(-1f) || oldValue.Equals(-1f))
		{
			SetupComponents();
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void ActionChangedHandler(PlantDataModel model, AvailableAction oldValue, AvailableAction newValue)
	{
		if (!isShown) return;

		// A new non-null action always refreshes the box, and setting or clearing from null
		// refreshes it as well.
		if (newValue != null) SetupComponents();
		
		if (newValue == null || oldValue == null)
		{
			SetupComponents();
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void _RipeSetup()
	{
		TimeState timeState = null;
		
		// Remaining time is the state manager's ripeTime minus the cached ripe state's
		// durationCounter; for example, 600 minus 150 shows 450 formatted by timeToString2.
		if (!_model.plant.DEVExp)
		{
			_ripeTime = _model.plant.actionController.stateManager.ripeTime;
			timeState = _model.plant.actionController.stateManager.cachedRipeTimeState;
			if (timeState != null)
			{
				_ripeTime -= timeState.durationCounter;
			}
		}
		else
		{
			// The DEVExp path takes ripeTime as given, with nothing subtracted.
			_ripeTime = _model.plant.model.stateManager.ripeTime;
		}
		
		if (isShown)
		{
			_UpdateRipeTimeView();
		}
		else
		{
			// While hidden, the tip is only flagged as modified.
			modified = true;
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void Update()
	{
		// DEVExp plants recompute the countdown every frame while the tip is shown.
		if (_model.plant.DEVExp && isShown)
		{
			_RipeSetup();
		}
	}
}
