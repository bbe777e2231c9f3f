/*
 * Serializable payload for one game event, routed by its category through
 * GameProgressEventDispatcher. Each constructor fills a different subset of fields, and the rest
 * keep their initializers, so count and priceScale start at 1 and the fruit and product types
 * start at None.
 */
using System;
using UnityEngine;

[Serializable]
public class GameEvent
{
    public Service.FruitTypes targetFruitType = Service.FruitTypes.None;
    public Service.ProductTypes productType = Service.ProductTypes.None;
    public int count = 1;
    public float price;
    public Service.CurrencyTypes currencyType;

    /// <summary>
    /// Type, category, throw and action are private and exposed read-only, so they are fixed by a
    /// constructor or by serialized data; product buy type, multiaction and tool stay settable.
    /// </summary>
    [SerializeField]
    private GameEventTypes _gameEventType;
    [SerializeField]
    private GameEventCategories _gameEventCategory;
    [SerializeField]
    private GameEventThrow _gameEventThrow;
    [SerializeField]
    private AvailableAction _action;
    [SerializeField]
    private ProductBuyTypes _productBuyType;
    public ProductComponent[] components;

    public Lot lot;
    public ActionController targetActionController;
    [SerializeField]
    private bool _isMultiaction;
    /// <summary>
    /// Serialized but hidden from the inspector; outside this class it is set through the tool
    /// property.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private Tool _tool;
    public float priceScale = 1f;

    public GameEvent(GameEventTypes gameEventType, GameEventCategories gameEventCategory, GameEventThrow gameEventThrow, AvailableAction action = null)
    {
        this._gameEventType = gameEventType;
        this._gameEventCategory = gameEventCategory;
        this._gameEventThrow = gameEventThrow;
        // A null action leaves _action as it already is.
        this._action = action ?? this._action;
    }

    /// <summary>
    /// Currency event: the type and throw stay at their enum defaults.
    /// </summary>
    public GameEvent(GameEventCategories gameEventCategory, Service.CurrencyTypes newCurrencyType, int newCount)
    {
        this._gameEventCategory = gameEventCategory;
        this.currencyType = newCurrencyType;
        this.count = newCount;
    }

    public GameEvent(GameEventTypes type, GameEventCategories category)
    {
        this._gameEventType = type;
        this._gameEventCategory = category;
    }

    /// <summary>
    /// Action-result event: the type is always Action, and isSuccessful picks the throw, with true
    /// giving ApplyActionSuccessful.
    /// </summary>
    public GameEvent(GameEventCategories category, AvailableAction action, bool isSuccessful) {
        this._gameEventType = GameEventTypes.Action;
        this._gameEventCategory = category;
        this._action = action;
        this._gameEventThrow = isSuccessful ? GameEventThrow.ApplyActionSuccessful : GameEventThrow.ApplyActionUnsuccessful;
    }

    public GameEventTypes gameEventType { get { return this._gameEventType; } }
    public GameEventCategories gameEventCategory { get { return this._gameEventCategory; } }
    public GameEventThrow gameEventThrow { get { return this._gameEventThrow; } }
    public AvailableAction action { get { return this._action; } }

    public ProductBuyTypes productBuyType
    {
        get { return this._productBuyType; }
        set { this._productBuyType = value; }
    }

    public bool isMultiaction
    {
        get { return this._isMultiaction; }
        set { this._isMultiaction = value; }
    }

    public Tool tool
    {
        get { return this._tool; }
        set { this._tool = value; }
    }
}
