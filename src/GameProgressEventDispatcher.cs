/*
 * Central registry of game-wide callbacks: one handler chain per event category, digital data
 * type, tool, profile data type, UI type, quest event type or quest manager event type, plus
 * single chains for achievements, game-mode changes, position saving, item counts and
 * effect-manager destruction. Subscribers add handlers through the indexers or the on...
 * properties, and producers call the matching FireEvent overload, which checks the chain and
 * invokes it with the given values. The overload is picked by argument types, so the parameter
 * types decide which chain runs. This class never removes handlers itself; they stay until removed
 * with -= or replaced.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameProgressEventDispatcher
{
    /// <summary>
    /// Each value is the combined delegate of every handler for that key, or null when none are
    /// left.
    /// </summary>
    private Dictionary<GameEventCategories, GameEventHandler> _gameEvents = new Dictionary<GameEventCategories, GameEventHandler>();
    private Dictionary<Service.DigitalDataTypes, DigitalDataHandler> _digitalEvents = new Dictionary<Service.DigitalDataTypes, DigitalDataHandler>();
    private Dictionary<Service.ToolTypes, ToolCapacityDataHandler> _toolCapacityEvents = new Dictionary<Service.ToolTypes, ToolCapacityDataHandler>();
    private Dictionary<Service.ToolTypes, ToolUpgradeLevelDataHandler> _toolUpgradeLevelEvents = new Dictionary<Service.ToolTypes, ToolUpgradeLevelDataHandler>();
    private Dictionary<Service.ProfileDataTypes_, ProfileDataHandler> _profileEvents = new Dictionary<Service.ProfileDataTypes_, ProfileDataHandler>();
    private Dictionary<UITypes, UIOpenHandler> _uiEvents = new Dictionary<UITypes, UIOpenHandler>();
    private Dictionary<QuestEventTypes, QuestHandler> _questEvents = new Dictionary<QuestEventTypes, QuestHandler>();
    private Dictionary<QuestManagerEventTypes, QuestManagerHandler> _questManagerEvents = new Dictionary<QuestManagerEventTypes, QuestManagerHandler>();
    /// <summary>
    /// Private events exposed through get/set properties below, so outside code can combine, remove
    /// or overwrite handlers.
    /// </summary>
    private event AchievementHandler _onAchievement;
    private event GameModeChangedHandler _onGameModeChanged;
    private event PositionSaverHandler _onPositionSaver;
    private event PositionSaverHandler _onPositionSaverUpgrade;
    private event ItemCountOnSceneChangedHandler _onItemCountOnSceneChanged;
    private event DestroyEffectManagerHandler _onDestroyEffectManager;

    /// <summary>
    /// Reading a missing key inserts it with null and returns null, so dispatcher[key] += handler
    /// works on first use: the getter yields null, combining gives the lone handler, and the setter
    /// stores it. Removing the last handler with -= stores null back and keeps the key.
    /// </summary>
    public GameEventHandler this[GameEventCategories key]
    {
        get
        {
            if (!this._gameEvents.ContainsKey(key))
            {
                this._gameEvents.Add(key, null);
            }
            return this._gameEvents[key];
        }
        set
        {
            if (!this._gameEvents.ContainsKey(key))
            {
                this._gameEvents.Add(key, value);
            }
            else
            {
                this._gameEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// Same lazy add-or-replace pattern, keyed by digital data type.
    /// </summary>
    public DigitalDataHandler this[Service.DigitalDataTypes key]
    {
        get
        {
            if (!this._digitalEvents.ContainsKey(key))
            {
                this._digitalEvents.Add(key, null);
            }
            return this._digitalEvents[key];
        }
        set
        {
            if (!this._digitalEvents.ContainsKey(key))
            {
                this._digitalEvents.Add(key, value);
            }
            else
            {
                this._digitalEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// The bool parameter is never read; it only gives this indexer a different signature from the
    /// upgrade-level one, so this[tool, true] and this[tool, false] both reach the capacity chains.
    /// </summary>
    public ToolCapacityDataHandler this[Service.ToolTypes key, bool capacity]
    {
        get
        {
            if (!this._toolCapacityEvents.ContainsKey(key))
            {
                this._toolCapacityEvents.Add(key, null);
            }
            return this._toolCapacityEvents[key];
        }
        set
        {
            if (!this._toolCapacityEvents.ContainsKey(key))
            {
                this._toolCapacityEvents.Add(key, value);
            }
            else
            {
                this._toolCapacityEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// Upgrade-level chains, reached by the single-key tool indexer.
    /// </summary>
    public ToolUpgradeLevelDataHandler this[Service.ToolTypes key]
    {
        get
        {
            if (!this._toolUpgradeLevelEvents.ContainsKey(key))
            {
                this._toolUpgradeLevelEvents.Add(key, null);
            }
            return this._toolUpgradeLevelEvents[key];
        }
        set
        {
            if (!this._toolUpgradeLevelEvents.ContainsKey(key))
            {
                this._toolUpgradeLevelEvents.Add(key, value);
            }
            else
            {
                this._toolUpgradeLevelEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// Profile chains, same pattern.
    /// </summary>
    public ProfileDataHandler this[Service.ProfileDataTypes_ key]
    {
        get
        {
            if (!this._profileEvents.ContainsKey(key))
            {
                this._profileEvents.Add(key, null);
            }
            return this._profileEvents[key];
        }
        set
        {
            if (!this._profileEvents.ContainsKey(key))
            {
                this._profileEvents.Add(key, value);
            }
            else
            {
                this._profileEvents[key] = value;
            }
        }
    }

    public UIOpenHandler this[UITypes key]
    {
        get
        {
            if (!this._uiEvents.ContainsKey(key))
            {
                this._uiEvents.Add(key, null);
            }
            return this._uiEvents[key];
        }
        set
        {
            if (!this._uiEvents.ContainsKey(key))
            {
                this._uiEvents.Add(key, value);
            }
            else
            {
                this._uiEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// Quest chains; their handlers receive only the quest, not the event type.
    /// </summary>
    public QuestHandler this[QuestEventTypes key]
    {
        get
        {
            if (!this._questEvents.ContainsKey(key))
            {
                this._questEvents.Add(key, null);
            }
            return this._questEvents[key];
        }
        set
        {
            if (!this._questEvents.ContainsKey(key))
            {
                this._questEvents.Add(key, value);
            }
            else
            {
                this._questEvents[key] = value;
            }
        }
    }

    public QuestManagerHandler this[QuestManagerEventTypes key]
    {
        get
        {
            if (!this._questManagerEvents.ContainsKey(key))
            {
                this._questManagerEvents.Add(key, null);
            }
            return this._questManagerEvents[key];
        }
        set
        {
            if (!this._questManagerEvents.ContainsKey(key))
            {
                this._questManagerEvents.Add(key, value);
            }
            else
            {
                this._questManagerEvents[key] = value;
            }
        }
    }

    /// <summary>
    /// Plain get/set over the private event, so assigning replaces every existing subscriber.
    /// </summary>
    public AchievementHandler onAchievement
    {
        get
        {
            return this._onAchievement;
        }
        set
        {
            this._onAchievement = value;
        }
    }

    public GameModeChangedHandler onGameModeChanged
    {
        get
        {
            return this._onGameModeChanged;
        }
        set
        {
            this._onGameModeChanged = value;
        }
    }

    public PositionSaverHandler onPositionSaver
    {
        get
        {
            return this._onPositionSaver;
        }
        set
        {
            this._onPositionSaver = value;
        }
    }

    /// <summary>
    /// Second chain of the same delegate type as onPositionSaver, raised only by
    /// FireEventUpgradeItemsFromPreviousRoofs.
    /// </summary>
    public PositionSaverHandler onPositionSaverUpgrade {
        get {
            return _onPositionSaverUpgrade;
        }
        set {
            _onPositionSaverUpgrade = value;
        }
    }

    public ItemCountOnSceneChangedHandler onItemCountOnSceneChanged
    {
        get
        {
            return this._onItemCountOnSceneChanged;
        }
        set
        {
            this._onItemCountOnSceneChanged = value;
        }
    }

    public DestroyEffectManagerHandler onDestroyEffectManager
    {
        get
        {
            return this._onDestroyEffectManager;
        }
        set
        {
            this._onDestroyEffectManager = value;
        }
    }
 
    /// <summary>
    /// Same as FireEvent(GameEvent).
    /// </summary>
    public void FireGameEvent(GameEvent gameEvent)
    {
        this.FireEvent(gameEvent);
    }

    /// <summary>
    /// Looks up the chain by the event's category and invokes it with the event itself; the null
    /// test skips categories with no handlers, where invoking would throw NullReferenceException,
    /// and the lookup inserts a null entry for a category not seen before.
    /// </summary>
    public void FireEvent(GameEvent gameEvent)
    {
        if (this[gameEvent.gameEventCategory] != null)
        {
            this[gameEvent.gameEventCategory](gameEvent);
        }
    }

    public void FireEvent(Service.DigitalDataTypes dataType, float oldValue, float newValue)
    {
        if (this[dataType] != null)
        {
            this[dataType](dataType, oldValue, newValue);
        }
    }
    /// <summary>
    /// Int old and new values pick this overload over the UpgradeLevel one, sending tool capacity
    /// changes to the capacity chains.
    /// </summary>
    public void FireEvent(Service.ToolTypes dataType, int oldValue, int newValue)
    {
        if (this[dataType, true] != null)
        {
            this[dataType, true](dataType, oldValue, newValue);
        }
    }
    /// <summary>
    /// UpgradeLevel arguments route here, to the upgrade-level chains.
    /// </summary>
    public void FireEvent(Service.ToolTypes dataType, UpgradeLevel oldValue, UpgradeLevel newValue)
    {
        if (this[dataType] != null)
        {
            this[dataType](dataType, oldValue, newValue);
        }
    }
    /// <summary>
    /// Handlers get only the data type; no old or new value is passed.
    /// </summary>
    public void FireEvent(Service.ProfileDataTypes_ dataType)
    {
        if (this[dataType] != null)
        {
            this[dataType](dataType);
        }
    }

    public void FireEvent(QuestEventTypes dataType , BaseQuest quest)
    {
        if (this[dataType] != null)
        {
            this[dataType](quest);
        }
    }

    /// <summary>
    /// Handlers receive the type again along with the manager and the register flag.
    /// </summary>
    public void FireEvent(QuestManagerEventTypes dataType, QuestManager questManager, bool register)
    {
        if (this[dataType] != null)
        {
            this[dataType](dataType, questManager, register);
        }
    }
    /// <summary>
    /// All achievement types share one chain; handlers tell them apart by the argument.
    /// </summary>
    public void FireEvent(Service.AchievementTypes dataType)
    {
        if (this._onAchievement != null)
        {
            this._onAchievement(dataType);
        }
    }

    public void FireEvent(Service.GameModes oldValue, Service.GameModes newValue)
    {
        if (this._onGameModeChanged != null)
        {
            this._onGameModeChanged(oldValue, newValue);
        }
    }

    /// <summary>
    /// A lone bool argument selects this overload and the position-saver chain.
    /// </summary>
    public void FireEvent(bool save)
    {
        if (this._onPositionSaver != null)
        {
            this._onPositionSaver(save);
        }
    }

    /// <summary>
    /// Always passes true to the upgrade chain.
    /// </summary>
    public void FireEventUpgradeItemsFromPreviousRoofs() {
        if (_onPositionSaverUpgrade != null) {
            _onPositionSaverUpgrade(true);
        }
    }

    /// <summary>
    /// Three ints select this overload; pbdIndex is passed through unchanged.
    /// </summary>
    public void FireEvent(int pbdIndex, int oldValue, int newValue)
    {
        if (this._onItemCountOnSceneChanged != null)
        {
            this._onItemCountOnSceneChanged(pbdIndex, oldValue, newValue);
        }
    }

    /// <summary>
    /// UI chains get the UI type, whether it is open and whether it is shown.
    /// </summary>
    public void FireEvent(UITypes dataType, bool isOpen, bool isShown)
    {
        if (this[dataType] != null)
        {
            this[dataType](dataType, isOpen, isShown);
        }
    }

    public void FireEvent(EffectManager effectManager)
    {
        if (this._onDestroyEffectManager != null)
        {
            this._onDestroyEffectManager(effectManager);
        }
    }

    /// <summary>
    /// True when any handler in the category's chain belongs to an object of the same runtime type
    /// as target, not necessarily the same instance. A key never read or set, or one whose chain is
    /// now null, gives false. Checking ContainsKey first keeps this lookup from inserting an entry.
    /// </summary>
    public bool isSignedTarget(GameEventCategories key, object target)
    {
        if (this._gameEvents.ContainsKey(key))
        {
            if (this[key] == null)
            {
                return false;
            }
            foreach (Delegate del in this[key].GetInvocationList())
            {
                if (del.Target.GetType() == target.GetType())
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Handler signatures; several pass the key type back, so one method can serve many keys.
    /// </summary>
    public delegate void AchievementHandler(Service.AchievementTypes dataType);
    public delegate void DestroyEffectManagerHandler(EffectManager effectManager);
    public delegate void DigitalDataHandler(Service.DigitalDataTypes dataType, float oldValue, float newValue);
    public delegate void ItemCountOnSceneChangedHandler(int pbdIndex, int oldValue, int newValue);
    public delegate void GameModeChangedHandler(Service.GameModes oldMode, Service.GameModes newMode);
    public delegate void GameEventHandler(GameEvent gameEvent);
    public delegate void PositionSaverHandler(bool save);
    public delegate void ProfileDataHandler(Service.ProfileDataTypes_ dataType);
    public delegate void QuestHandler(BaseQuest quest);
    public delegate void QuestManagerHandler(QuestManagerEventTypes dataType, QuestManager questManager, bool register);
    public delegate void ToolCapacityDataHandler(Service.ToolTypes dataType, int oldValue, int newValue);
    public delegate void ToolUpgradeLevelDataHandler(Service.ToolTypes dataType, UpgradeLevel oldValue, UpgradeLevel newValue);
    public delegate void UIOpenHandler(UITypes uiType, bool isOpened, bool isShown);
}
