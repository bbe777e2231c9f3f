/*
 * Holds the values a factory tip displays and reports each change through its own delegate. Awake
 * fetches the sibling Factory. Start builds a Lot from that factory's type, asks the shop price
 * manager for a matching buy descriptor, and takes the displayed name from it when one is found.
 * Timer state arrives through SetValue(TimeState, bool), which writes workingTime and
 * workingTimeCounter. Those setters raise events through the base _DispatchEvent only when the
 * value differs, and GetValue exposes the descriptor under the PDB key.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable, so product lines and their boxes can be filled in the Unity inspector.
/// </summary>
[Serializable]
public class ProductLine
{
    public UIAtlas spriteProductIconAtlas;
    public string spriteProductIconName;
    public ProductlineBox[] productLineBoxes;
}

[Serializable]
public class ProductlineBox
{
    public UIAtlas spriteIconAtlas;
    public string spriteIconName;
}

/// <summary>
/// Data model for the factory tips
/// </summary>
public class FactoryDataModel : GODataModel
{
    /// <summary>
    /// Each handler receives the model plus the old and new value. They are called through
    /// DynamicInvoke, so the parameter types must match these signatures.
    /// </summary>
    public delegate void LevelChangedHandler(FactoryDataModel model, int oldValue, int newValue);
    public delegate void WorkingTimeChangedHandler(FactoryDataModel model, float oldValue, float newValue);
    public delegate void WorkingTimeCounterChangedHandler(FactoryDataModel model, float oldValue, float newValue);
    public delegate void BoxCountChangedHandler(FactoryDataModel model, int oldValue, int newValue);

    public UIAtlas spriteIconAtlas;
    public string spriteIconName;
    public ProductLine productLine;

    private Plant _plant;
    /// <summary>
    /// This fallback label stays in place until Start finds a buy descriptor.
    /// </summary>
    private string _factoryName = "factory";
    private string _title;
    private int _level;
    private float _workingTimeCounter;
    /// <summary>
    /// It starts at 1, so a first write of 1 to workingTime raises no event.
    /// </summary>
    private float _workingTime = 1;

    private Factory _factory;
    
    /// <summary>
    /// Null until Start runs, and it stays null when the price manager finds no match.
    /// GetValue(PDB) then returns null as well.
    /// </summary>
    private ProductBuyDescriptor _cachedProductBuyDescriptor;

    private event FactoryDataModel.LevelChangedHandler _onLevelChanged;
    private event FactoryDataModel.WorkingTimeChangedHandler _onWorkingTimeChanged;
    private event FactoryDataModel.WorkingTimeCounterChangedHandler _onWorkingTimeCounterChanged;
    private event FactoryDataModel.BoxCountChangedHandler _onBoxCountChanged;

    /// <summary>
    /// The setter replaces the whole delegate, so plain assignment drops earlier subscribers; +=
    /// keeps them.
    /// </summary>
    public FactoryDataModel.LevelChangedHandler onLevelChanged
    {
        get { return _onLevelChanged; }
        set { _onLevelChanged = value; }
    }

    public FactoryDataModel.WorkingTimeChangedHandler onWorkingTimeChanged
    {
        get { return _onWorkingTimeChanged; }
        set { _onWorkingTimeChanged = value; }
    }

    public FactoryDataModel.WorkingTimeCounterChangedHandler onWorkingTimeCounterChanged
    {
        get { return _onWorkingTimeCounterChanged; }
        set { _onWorkingTimeCounterChanged = value; }
    }
    public FactoryDataModel.BoxCountChangedHandler onBoxCountChanged
    {
        get { return _onBoxCountChanged; }
        set { _onBoxCountChanged = value; }
    }


    public string factoryName
    {
        get { return _factoryName; }
    }

    public ProductBuyDescriptor productBuyDescriptor
    {
        get { return _cachedProductBuyDescriptor; }
    }

    public int level
    {
        get { return this._level; }
        set
        {
            // Equal values are ignored. Setting level to 3 twice from 0 raises a single event,
            // with old 0 and new 3.
            if (this._level != value)
            {
                int oldValue = this._level;
                this._level = value;

                this._FireLevelChangedEvent(oldValue, value);
            }
        }
    }
    public float workingTime
    {
        get { return this._workingTime; }
        set
        {
            // The comparison is exact on floats, so even a tiny difference raises an event.
            if (this._workingTime != value)
            {
                float oldValue = this._workingTime;
                this._workingTime = value;

                this._FireWorkingTimeChangedEvent(oldValue, value);
            }
        }
    }
    public float workingTimeCounter
    {
        get { return this._workingTimeCounter; }
        set
        {
            if (this._workingTimeCounter != value)
            {
                float oldValue = this._workingTimeCounter;
                this._workingTimeCounter = value;

                this._FireWorkingTimeCounterChangedEvent(oldValue, value);
            }
        }
    }

    public Factory factory
    {
        get { return _factory; }
        set { _factory = value; }
    }

    public override object GetValue(int key)
    {
        // Only PDB is handled here, and every other key falls through to the base dictionary
        // lookup.
        switch (key)
        {
			case PDB:
                return this.productBuyDescriptor;
        }

        return base.GetValue(key);
    }

    public override void SetValue(TimeState state, bool activated)
    {
        // An active state copies both duration and counter. An inactive one only resets the
        // counter, so after a 60-second state workingTime stays 60 while workingTimeCounter
        // becomes 0.
        if (activated == true)
        {
            this.workingTime = state.durationTime;
            this.workingTimeCounter = state.durationCounter;
        }
        else
        {
            this.workingTimeCounter = 0;
        }
    }

    private void _FireLevelChangedEvent(int oldValue, int newValue)
    {
        this._DispatchEvent(this._onLevelChanged, new object[]{this, oldValue, newValue}, "FactoryDataModel.LevelChanged");
    }

    private void _FireWorkingTimeChangedEvent(float oldValue, float newValue)
    {
        this._DispatchEvent(this._onWorkingTimeChanged, new object[]{this, oldValue, newValue}, "FactoryDataModel.WorkingTimeChanged");
    }

    private void _FireWorkingTimeCounterChangedEvent(float oldValue, float newValue)
    {
        this._DispatchEvent(this._onWorkingTimeCounterChanged, new object[]{this, oldValue, newValue}, "FactoryDataModel.WorkingTimeCounterChanged");
    }

    private void _FireBoxCountChangedEvent(int oldValue, int newValue)
    {
        this._DispatchEvent(this._onBoxCountChanged, new object[]{this, oldValue, newValue}, "FactoryDataModel.BoxCountChanged");
    }

    private void Awake()
    {
        // Start reads _factory.model, so a Factory component must sit on the same GameObject.
        this._factory = GetComponent<Factory>();

    }

    private void Start()
    {
        Lot criteria = new Lot();
        // The lookup matches on the factory's type under the Factories shelf.
        criteria.factoryType = this._factory.model.factoryType;
        criteria.objectType = ShelfTypes.Factories;

        _cachedProductBuyDescriptor = Service.ShopService.instance.priceManager.FindBuyDescriptor(criteria);

        // Without a descriptor, the name stays "factory".
        if (this._cachedProductBuyDescriptor != null)
        {
            this._factoryName = this._cachedProductBuyDescriptor.name;
        }
    }
}
