/*
 * Holds a recipe factory's display data for its tip: level, working time and its counter, and the
 * factory's shop buy descriptor and name. The level and time setters raise their change events
 * only on a real change, sending the model, old value and new value through the base
 * _DispatchEvent. Awake caches the RecipeFactory component, and Start, which Unity runs after
 * Awake, uses it to look up the factory's buy descriptor from the shop price manager. GetValue
 * exposes that descriptor under key 1 and passes other keys to the base.
 */
using Service;
using UnityEngine;

public class RecipeFactoryDataModel : GODataModel
{
	/// <summary>
	/// Assigning replaces every handler of the underlying event; use += through the property to add
	/// one.
	/// </summary>
	public RecipeFactoryDataModel.LevelChangedHandler onLevelChanged
	{
		get
		{
			return this._onLevelChanged;
		}
		set
		{
			this._onLevelChanged = value;
		}
	}

	public RecipeFactoryDataModel.WorkingTimeChangedHandler onWorkingTimeChanged
	{
		get
		{
			return this._onWorkingTimeChanged;
		}
		set
		{
			this._onWorkingTimeChanged = value;
		}
	}

	public RecipeFactoryDataModel.WorkingTimeCounterChangedHandler onWorkingTimeCounterChanged
	{
		get
		{
			return this._onWorkingTimeCounterChanged;
		}
		set
		{
			this._onWorkingTimeCounterChanged = value;
		}
	}

	public RecipeFactoryDataModel.BoxCountChangedHandler onBoxCountChanged
	{
		get
		{
			return this._onBoxCountChanged;
		}
		set
		{
			this._onBoxCountChanged = value;
		}
	}

	public string factoryName
	{
		get
		{
			return this._factoryName;
		}
	}

	public ProductBuyDescriptor productBuyDescriptor
	{
		get
		{
			return this._cachedProductBuyDescriptor;
		}
	}

	public int level
	{
		get
		{
			return this._level;
		}
		set
		{
			if (this._level != value)
			{
				int level = this._level;
				this._level = value;
				this._FireLevelChangedEvent(level, value);
			}
		}
	}

	public float workingTime
	{
		get
		{
			return this._workingTime;
		}
		set
		{
			if (this._workingTime != value)
			{
				float workingTime = this._workingTime;
				this._workingTime = value;
				this._FireWorkingTimeChangedEvent(workingTime, value);
			}
		}
	}

	public float workingTimeCounter
	{
		get
		{
			return this._workingTimeCounter;
		}
		set
		{
			if (this._workingTimeCounter != value)
			{
				float workingTimeCounter = this._workingTimeCounter;
				this._workingTimeCounter = value;
				this._FireWorkingTimeCounterChangedEvent(workingTimeCounter, value);
			}
		}
	}

	public RecipeFactory factory
	{
		get
		{
			return this._factory;
		}
		set
		{
			this._factory = value;
		}
	}

	/// <summary>
	/// Key 1 gives the cached buy descriptor, which is null before Start has run or when no
	/// descriptor was found.
	/// </summary>
	public override object GetValue(int key)
	{
		if (key == 1)
		{
			return this.productBuyDescriptor;
		}
		return base.GetValue(key);
	}

	public override void SetValue(TimeState state, bool activated)
	{
		// An active state copies the total duration and progress; deactivation zeroes only the
		// counter and keeps the last workingTime.
		if (activated)
		{
			this.workingTime = state.durationTime;
			this.workingTimeCounter = state.durationCounter;
		}
		else
		{
			this.workingTimeCounter = 0f;
		}
	}

	private void _FireLevelChangedEvent(int oldValue, int newValue)
	{
		this._DispatchEvent(this._onLevelChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "FactoryDataModel.LevelChanged");
	}

	private void _FireWorkingTimeChangedEvent(float oldValue, float newValue)
	{
		this._DispatchEvent(this._onWorkingTimeChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "FactoryDataModel.WorkingTimeChanged");
	}

	private void _FireWorkingTimeCounterChangedEvent(float oldValue, float newValue)
	{
		this._DispatchEvent(this._onWorkingTimeCounterChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "FactoryDataModel.WorkingTimeCounterChanged");
	}

	private void _FireBoxCountChangedEvent(int oldValue, int newValue)
	{
		this._DispatchEvent(this._onBoxCountChanged, new object[]
		{
			this,
			oldValue,
			newValue
		}, "FactoryDataModel.BoxCountChanged");
	}

	private void Awake()
	{
		// Start relies on this component and on its model when building the lookup lot.
		this._factory = base.GetComponent<RecipeFactory>();
	}

	private void Start()
	{
		// The lot describes a factory of this factory's type on the factories shelf, which the
		// price manager matches to a buy descriptor.
		Lot lot = new Lot();
		lot.factoryType = this._factory.model.factoryType;
		lot.objectType = ShelfTypes.Factories;
		this._cachedProductBuyDescriptor = ShopService.instance.priceManager.FindBuyDescriptor(lot);
		// Without a descriptor, the name stays "factory".
		if (this._cachedProductBuyDescriptor != null)
		{
			this._factoryName = this._cachedProductBuyDescriptor.name;
		}
	}

	public UIAtlas spriteIconAtlas;

	public string spriteIconName;

	private event RecipeFactoryDataModel.LevelChangedHandler _onLevelChanged;

	private event RecipeFactoryDataModel.WorkingTimeChangedHandler _onWorkingTimeChanged;

	private event RecipeFactoryDataModel.WorkingTimeCounterChangedHandler _onWorkingTimeCounterChanged;

	private event RecipeFactoryDataModel.BoxCountChangedHandler _onBoxCountChanged;

	private Plant _plant;

	private string _title;

	private int _level;

	private float _workingTime = 1f;

	private float _workingTimeCounter;

	private RecipeFactory _factory;

	private string _factoryName = "factory";

	private ProductBuyDescriptor _cachedProductBuyDescriptor;

	public delegate void LevelChangedHandler(RecipeFactoryDataModel model, int oldValue, int newValue);

	public delegate void WorkingTimeChangedHandler(RecipeFactoryDataModel model, float oldValue, float newValue);

	public delegate void WorkingTimeCounterChangedHandler(RecipeFactoryDataModel model, float oldValue, float newValue);

	public delegate void BoxCountChangedHandler(RecipeFactoryDataModel model, int oldValue, int newValue);
}
