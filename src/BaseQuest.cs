/*
 * Runs one quest as a state machine that is advanced one step per DoUpdate call. Start and Inbox
 * reset the quest, set a "prepare" state and put it on the quest manager's update list. Later
 * steps subscribe to game events, count progress toward data.timesToComplete, time out on due
 * times and fire the matching QuestHandler events. Completion and break both end in the finished
 * event and the None state, which takes the quest off the update list. The class also saves and
 * restores its persistent fields through ISerializable and offers static helpers that match
 * product components against quest requirements.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Service;

[System.Serializable]
public class BaseQuest : ISerializable {
    /// <summary>
    /// Signature shared by every quest notification; the quest that raised the event is passed in.
    /// </summary>
    public delegate void QuestHandler(BaseQuest quest);

    /// <summary>
    /// Each handler property exposes one private event. Assigning through the setter replaces the
    /// whole invocation list, so use += on the property value to add a listener without dropping
    /// others.
    /// </summary>
    public QuestHandler onStartQuest {
        get {
            return _onStartQuest;
        }
        set {
            _onStartQuest = value;
        }
    }

    public QuestHandler onInboxQuest {
        get {
            return _onInboxQuest;
        }
        set {
            _onInboxQuest = value;
        }
    }
    
    public QuestHandler onBreakQuest {
        get {
            return _onBreakQuest;
        }
        set {
            _onBreakQuest = value;
        }
    }
    
    public QuestHandler onInboxTimeoutQuest {
        get {
            return _onInboxTimeoutQuest;
        }
        set {
            _onInboxTimeoutQuest = value;
        }
    }

    public QuestHandler onTimeoutQuest {
        get {
            return _onTimeoutQuest;
        }
        set {
            _onTimeoutQuest = value;
        }
    }

    public QuestHandler onCompleteQuest {
        get {
            return _onCompleteQuest;
        }
        set {
            _onCompleteQuest = value;
        }
    }

    public QuestHandler onDataUpdated {
        get {
            return _onDataUpdated;
        }
        set {
            _onDataUpdated = value;
        }
    }

    public QuestHandler onFinishedQuest {
        get {
            return _onFinishedQuest;
        }
        set {
            _onFinishedQuest = value;
        }
    }

    public QuestHandler onUpdateQuestStars {
        get {
            return _onUpdateQuestStars;
        }
        set {
            _onUpdateQuestStars = value;
        }
    }

    /// <summary>
    /// Keys under which GetObjectData writes each persistent field and the serialization
    /// constructor reads it back. Both sides must use the same key, and a renamed key no longer
    /// matches data that was written with the old one.
    /// </summary>
    private const string INT32_UID = "_uid";
    private const string QUEST_STATE = "_state";
    private const string QUEST_DESCRIPTOR_DATA = "_data";
    private const string BOOL_HANDLERS = "_handlersWereAdded";
    private const string BOOL_HOLD = "_hold";
    private const string INT32_TIME_TO_COMPLETE_COUNTER = "_timesToCompleteCounter";
    private const string BOOL_COMPLETED = "_completed";
    private const string INT32_QUEST_SETTINGS_INDEX = "_questSettingsIndex";
    private const string BOOL_UPDATE = "_update";
    private const string INT32_GROUPINDEX = "_groupIndex";
    private const string FLOAT_START_TIME = "_startTime";
    private const string QUEST_CUSTOMER_TYPE = "_questCustomerType";
    private const string BOOL_STARS_TIMEOUT = "_starsTimout";
    private const string BOOL_ANIMATING_CRYSTALS = "_animatingCrystals";
    private const string INT32_QUEST_CUSTOMER_UID = "_questCustomerUid";
    private const string INT32_DATA_UPDATE_INTERVAL = "_dataUpdateInterval";

    /// <summary>
    /// -1 until the constructor assigns the identifier.
    /// </summary>
    protected int _uid = -1;
    protected QuestStates _state = QuestStates.None;
    protected QuestDescriptorData _data;
    /// <summary>
    /// Index into questCustomer.questSettings that the lazy questSettings getter resolves.
    /// </summary>
    protected int _questSettingsIndex;
    protected bool _handlersWereAdded;
    protected bool _hold;
    /// <summary>
    /// Set while the quest is on the quest manager's update list; the add and remove helpers use it
    /// so the list never gets a second entry or a second removal.
    /// </summary>
    protected bool _update;
    protected int _groupIndex = -1;
    /// <summary>
    /// Game time at which the current inbox or started phase began; _Tick measures elapsed time
    /// from here.
    /// </summary>
    protected float _startTime;
    protected int _timesToCompleteCounter;
    protected bool _completed;
    protected QuestCustomerTypes _questCustomerType;
    protected bool _starsTimout;
    protected int _questCustomerUid = -1;
    protected bool _animatingCrystals;
    /// <summary>
    /// Records whether this quest has added to the shop's lockedCounter, so it is incremented at
    /// most once and decremented only once when the quest finishes. It is not serialized.
    /// </summary>
    protected bool _shopLocked;

    protected GameEvent _lastGameEvent;
    protected QuestSettings _questSettings;
    /// <summary>
    /// Elapsed seconds since _startTime, refreshed only inside _Tick and _TickStar.
    /// </summary>
    protected float _timer;
    /// <summary>
    /// Minimum elapsed seconds between two throttled data-updated events while the quest runs.
    /// </summary>
    protected int _dataUpdateInterval = 1;

    /// <summary>
    /// -1 means no throttled data update has fired yet, so the next tick fires one at once.
    /// </summary>
    protected float _lastDataUpdateTime = -1f;
    /// <summary>
    /// -1 means no parent quest. This field is not among the serialized keys.
    /// </summary>
    protected int _parentQuestUid = -1;

    protected QuestCustomer _cachedQuestCustomer;
    protected QuestRenderer _cachedQuestRenderer;
    protected ComposeQuest _cachedParentQuest;

    UnityEngine.Transform _view;
    event QuestHandler _onStartQuest;
    event QuestHandler _onInboxQuest;
    event QuestHandler _onBreakQuest;
    event QuestHandler _onInboxTimeoutQuest;
    event QuestHandler _onTimeoutQuest;
    event QuestHandler _onCompleteQuest;
    event QuestHandler _onDataUpdated;
    event QuestHandler _onFinishedQuest;
    event QuestHandler _onUpdateQuestStars;

    public bool showShopButton {
        get {
            return data.showShopButton;
        }
    }

    public bool hideShopButton {
        get {
            return data.hideShopButton;
        }
    }

    public GameEvent lastGameEvent {
        get {
            return _lastGameEvent;
        }
    }

    public UnityEngine.Transform view {
        get {
            return _view;
        }
        set {
            _view = value;
        }
    }

    public bool animatingCrystals {
        get {
            return _animatingCrystals;
        }
        set {
            _animatingCrystals = value;
        }
    }

    public bool starsTimout {
        get {
            return _starsTimout;
        }
    }

    public int questCustomerUid {
        get {
            return _questCustomerUid;
        }
        set {
            _questCustomerUid = value;
        }
    }

    /// <summary>
    /// Fetched once from the quest manager by questCustomerUid and then cached. It is not
    /// re-fetched if questCustomerUid changes later.
    /// </summary>
    public QuestCustomer questCustomer {
        get {
            if (_cachedQuestCustomer == null) {
                GameService.instance.questManager.GetQuestCustomer(questCustomerUid, out _cachedQuestCustomer);
            }
            return _cachedQuestCustomer;
        }
    }

    public QuestCustomerTypes questCustomerType {
        get {
            return _questCustomerType;
        }
        set {
            _questCustomerType = value;
        }
    }

    /// <summary>
    /// Taken from the customer on first use unless a renderer was assigned first.
    /// </summary>
    public QuestRenderer questRenderer {
        get {
            if (_cachedQuestRenderer == null) {
                _cachedQuestRenderer = questCustomer.questRenderer;
            }
            return _cachedQuestRenderer;
        }
        set {
            _cachedQuestRenderer = value;
        }
    }

    public float timer {
        get {
            return _timer;
        }
    }

    public int groupIndex {
        get {
            return _groupIndex;
        }
        set {
            _groupIndex = value;
        }
    }

    public int settingsIndex {
        get {
            return _questSettingsIndex;
        }
        set {
            _questSettingsIndex = value;
        }
    }

    /// <summary>
    /// Resolved once from the customer's settings array. Later changes to settingsIndex keep the
    /// cached instance; assign this property to replace it.
    /// </summary>
    public QuestSettings questSettings {
        get {
            if (_questSettings == null) {
                _questSettings = questCustomer.questSettings[_questSettingsIndex];
            }
            return _questSettings;
        }
        set {
            _questSettings = value;
        }
    }

    public bool completed {
        get {
            return _completed;
        }
    }

    public int uid {
        get {
            return _uid;
        }
    }

    public QuestDescriptorData data {
        get {
            return _data;
        }
    }

    public QuestStates state {
        get {
            return _state;
        }
    }

    public bool hold {
        get {
            return _hold;
        }
        set {
            _hold = value;
        }
    }
    
    /// <summary>
    /// Progress text made of the current counter and the target, each passed through
    /// Utils.SValue2String and joined by a slash.
    /// </summary>
    public string statistic {
        get {
            return Utils.SValue2String(_timesToCompleteCounter) + "/" + Utils.SValue2String(_data.timesToComplete);
        }
    }

    /// <summary>
    /// Returns the cached parent's uid when a parent object is cached and first copies it into the
    /// stored uid if they differ; otherwise it returns the stored uid.
    /// </summary>
    public int parentQuestUid {
        get {
            if (_cachedParentQuest != null && _parentQuestUid != _cachedParentQuest.uid) {
                _parentQuestUid = _cachedParentQuest.uid;
            }
            return _parentQuestUid;
        }
    }

    /// <summary>
    /// Looked up by uid only when nothing is cached and a uid is known. A quest of any type other
    /// than ComposeQuest casts to null. Assigning null clears the cache but keeps the old uid.
    /// </summary>
    public ComposeQuest parentQuest {
        get {
            if (_cachedParentQuest == null && _parentQuestUid != -1) {
                _cachedParentQuest = GameService.instance.questManager.GetQuest(_parentQuestUid) as ComposeQuest;
            }
            return _cachedParentQuest;
        }
        set {
            _cachedParentQuest = value;
            if (_cachedParentQuest != null) {
                _parentQuestUid = _cachedParentQuest.uid;
            }
        }
    }

    public int timesToCompleteCounter {
        get {
            return _timesToCompleteCounter;
        }
        protected set {
            _timesToCompleteCounter = value;
        }
    }

    /// <summary>
    /// Checks only the first component against the lot's fruit type. With lot type Any and
    /// ignoreAny false, [Apple] passes because the mismatch is excused; with ignoreAny true the
    /// same input fails. For AnyOf, the first component's type must appear in a non-empty
    /// anyOfList. An empty component array always fails.
    /// </summary>
    public static bool SCheckFruits(QuestDescriptorData questData, ProductComponent[] components, bool ignoreAny = false) {
        if (questData.lot.fruitType != FruitTypes.AnyOf) {
            if (components.Length < 1 || components[0].componentType != questData.lot.fruitType && (questData.lot.fruitType != FruitTypes.Any || ignoreAny)) {
                return false;
            }
        }else {
            if (components.Length < 1 || questData.anyOfList.Length < 1 || !new List<FruitTypes>(questData.anyOfList).Contains(components[0].componentType)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same rule as the overload above, with the required type and the anyOf list taken from a
    /// single product component rather than from the quest's lot.
    /// </summary>
    public static bool SCheckFruits(ProductComponent questProductComponent, ProductComponent[] components, bool ignoreAny = false) {
        if (questProductComponent.componentType != FruitTypes.AnyOf) {
            if (components.Length < 1 || components[0].componentType != questProductComponent.componentType && (questProductComponent.componentType != FruitTypes.Any || ignoreAny)) {
                return false;
            }
        }else {
            if (components.Length < 1 || questProductComponent.anyOfList.Length < 1 || !new List<FruitTypes>(questProductComponent.anyOfList).Contains(components[0].componentType)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when components_2 is exactly the recipe for the product named by
    /// components_1[0], so components_1 must hold at least one element. Two-ingredient recipes need
    /// exactly two entries and accept either order; for example, Salad needs 3 Tomato and 3
    /// Cucumber. Single-ingredient recipes need one entry of count 6. Any other product type
    /// returns false.
    /// </summary>
    public static bool SCheckDifficultProduct(ProductComponent[] components_1, ProductComponent[] components_2) {
        if (components_1[0].componentType == FruitTypes.Salad) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Tomato && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Cucumber && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Cucumber && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Tomato && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.BouquetLilyChamomile) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.LilyFlower && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.ChamomileFlower && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.ChamomileFlower && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.LilyFlower && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.BouquetWhiteRedRoses) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.WhiteRoseFlower && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.RedRoseFlower && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.RedRoseFlower && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.WhiteRoseFlower && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.AppleJuice) {
            if (components_2.Length == 1 && (
                    components_2[0].componentType == FruitTypes.Apple && components_2[0].count == 6)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.MultiJuice) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Apple && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Orange && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Orange && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Apple && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Jam) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Cherry && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Apricot && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Apricot && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Cherry && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.PotatoChips) {
            if (components_2.Length == 1 && (
                components_2[0].componentType == FruitTypes.Potato && components_2[0].count == 6)) {
                return true;
            }
        }

        // Unlike the other two-ingredient recipes, these chips take a single PotatoChips plus
        // three of the second ingredient.
        if (components_1[0].componentType == FruitTypes.PepperChips) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.PotatoChips && components_2[0].count == 1 &&
                    components_2[1].componentType == FruitTypes.Pepper4R && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Pepper4R && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.PotatoChips && components_2[1].count == 1)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.MushroomChips) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.PotatoChips && components_2[0].count == 1 &&
                    components_2[1].componentType == FruitTypes.WhiteMushroom && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.WhiteMushroom && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.PotatoChips && components_2[1].count == 1)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Sushi) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Rise && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Fish && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Fish && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Rise && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Rolls) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Rise && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Shrimp && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Shrimp && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Rise && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Conserves) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.Garlic && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Bean && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.Bean && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.Garlic && components_2[1].count == 3)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Sugar) {
            if (components_2.Length == 1 && (
                    components_2[0].componentType == FruitTypes.Beet && components_2[0].count == 6)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Catchup) {
            if (components_2.Length == 1 && (
                    components_2[0].componentType == FruitTypes.TomatoGiant && components_2[0].count == 6)) {
                return true;
            }
        }

        if (components_1[0].componentType == FruitTypes.Marinade) {
            if (components_2.Length == 2 && (
                    components_2[0].componentType == FruitTypes.TomatoGiant && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.PumpkinGiant && components_2[1].count == 3 ||
                    components_2[0].componentType == FruitTypes.PumpkinGiant && components_2[0].count == 3 &&
                    components_2[1].componentType == FruitTypes.TomatoGiant && components_2[1].count == 3)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps each processed product to the fruit type that the recipe check above keys on. Product
    /// types without a case map to FruitTypes.None.
    /// </summary>
    public static FruitTypes GetFruitTypeByProductType(ProductTypes product) {
        switch (product) {
            case ProductTypes.Salad:
                return FruitTypes.Salad;
            case ProductTypes.Bouquet:
                return FruitTypes.BouquetLilyChamomile;
            case ProductTypes.Bouquet1:
                return FruitTypes.BouquetWhiteRedRoses;
            case ProductTypes.AppleJuice:
                return FruitTypes.AppleJuice;
            case ProductTypes.MultiJuice:
                return FruitTypes.MultiJuice;
            case ProductTypes.Jam:
                return FruitTypes.Jam;
            case ProductTypes.PotatoChips:
                return FruitTypes.PotatoChips;
            case ProductTypes.PepperChips:
                return FruitTypes.PepperChips;
            case ProductTypes.MushroomChips:
                return FruitTypes.MushroomChips;
            case ProductTypes.Sushi:
                return FruitTypes.Sushi;
            case ProductTypes.Rolls:
                return FruitTypes.Rolls;
            case ProductTypes.Conserve:
                return FruitTypes.Conserves;
            case ProductTypes.SugarPack:
                return FruitTypes.Sugar;
            case ProductTypes.Catchup:
                return FruitTypes.Catchup;
            case ProductTypes.Marinade:
                return FruitTypes.Marinade;
        }
        return FruitTypes.None;
    }

    /// <summary>
    /// Greedy matching. Each entry of components_2 takes the first unused entry of components_1
    /// with the same count and either the same type or type Any when ignoreAny is false. The scan
    /// stops at the first entry of components_2 that finds no partner. The result is true only when
    /// every entry of components_1 was used, so extra trailing entries in components_2 are
    /// tolerated and an empty components_1 always passes.
    /// </summary>
    public static bool SCheckComponents(ProductComponent[] components_1, ProductComponent[] components_2, bool ignoreAny = false) {
        var resultComponents = new List<int>(components_2.Length);
        var prevResultComponentsLength = 0;
        foreach (var component_2 in components_2) {
            for (var i = 0; i < components_1.Length; i++) {
                if (resultComponents.Contains(i)) {
                    continue;
                }
                var component_1 = components_1[i];
                // For example, components_1 [Apple×3, Any×2] with components_2 [Orange×2,
                // Apple×3]: Orange takes index 1 (Any), Apple takes index 0, and the result is
                // true. With ignoreAny set, Orange finds no partner, the loop stops and the result
                // is false.
                if (component_1.componentType == component_2.componentType || component_1.componentType == FruitTypes.Any && !ignoreAny) {
                    if (component_1.count == component_2.count) {
                        resultComponents.Add(i);
                        break;
                    }
                }

            }
            // No new index was added for this component, so no later component can complete the
            // match; stop scanning.
            if (prevResultComponentsLength == resultComponents.Count) {
                break;
            }
            prevResultComponentsLength = resultComponents.Count;
        }
        return resultComponents.Count == components_1.Length;
    }

    /// <summary>
    /// A new quest starts in state None with a zero counter and is not yet on the update list.
    /// </summary>
    public BaseQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) {
        _uid = uid;
        _data = data;
        _timesToCompleteCounter = 0;
        _questCustomerType = customerType;
    }

    /// <summary>
    /// Cached references, _timer, _lastDataUpdateTime and _shopLocked are not among the keys read
    /// here, so they start from their field defaults after loading.
    /// </summary>
    public BaseQuest(SerializationInfo info, StreamingContext context) {
        _uid = info.GetInt32(INT32_UID);
        _state = (QuestStates)info.GetValue(QUEST_STATE, typeof(QuestStates));
        _data = (QuestDescriptorData)info.GetValue(QUEST_DESCRIPTOR_DATA, typeof(QuestDescriptorData));
        _handlersWereAdded = info.GetBoolean(BOOL_HANDLERS);
        _hold = info.GetBoolean(BOOL_HOLD);
        _questSettingsIndex = info.GetInt32(INT32_QUEST_SETTINGS_INDEX);
        _update = info.GetBoolean(BOOL_UPDATE);
        _timesToCompleteCounter = info.GetInt32(INT32_TIME_TO_COMPLETE_COUNTER);
        _completed = info.GetBoolean(BOOL_COMPLETED);
        _groupIndex = info.GetInt32(INT32_GROUPINDEX);
        _startTime = info.GetSingle(FLOAT_START_TIME);
        _questCustomerType = (QuestCustomerTypes)info.GetValue(QUEST_CUSTOMER_TYPE, typeof(QuestCustomerTypes));
        _starsTimout = info.GetBoolean(BOOL_STARS_TIMEOUT);
        _animatingCrystals = info.GetBoolean(BOOL_ANIMATING_CRYSTALS);
        _questCustomerUid = info.GetInt32(INT32_QUEST_CUSTOMER_UID);
        _dataUpdateInterval = info.GetInt32(INT32_DATA_UPDATE_INTERVAL);

        // Event subscriptions do not survive serialization. If the quest was listening when saved,
        // it re-subscribes here. The flag is already true, so _Handlers(true) would return early,
        // which is why the _Dirty variant is called directly. The scene item-count listener that
        // _PrepareToStart added is restored too while the quest had not yet finished: a break
        // removes that listener but leaves the flag set.
        if (_handlersWereAdded) {
            _Handlers_Dirty(true);
            if (_data.useStatistic && _data.pbdIndex != -1 && (_state == QuestStates.Started || _state == QuestStates.PrepareToComplete || _state == QuestStates.Break)) {
                GameService.instance.gameProgress.eventDispatcher.onItemCountOnSceneChanged += OnItemsCountChange;
            }
        }
    }
    
    /// <summary>
    /// Virtual completion test: the counter has reached the target or gone past it.
    /// </summary>
    public virtual bool ReadyToComplete() {
        return (_timesToCompleteCounter >= _data.timesToComplete);
    }

    /// <summary>
    /// Stores the event, clamps the counter to the target and notifies listeners. It then requests
    /// completion when the counter equals the target; for example, a target of 5 with a counter of
    /// 7 is clamped to 5 and the state becomes PrepareToComplete.
    /// </summary>
    public virtual void OnGameEvent(GameEvent gameEvent) {
        _lastGameEvent = gameEvent;
        if (_timesToCompleteCounter > _data.timesToComplete) {
            _timesToCompleteCounter = _data.timesToComplete;
        }
        _FireDataUpdated();
        if (_timesToCompleteCounter == _data.timesToComplete) {
            _state = QuestStates.PrepareToComplete;
        }
    }
 
    public void FireUpdateQuestStars() {
        if (_onUpdateQuestStars != null) {
            _onUpdateQuestStars(this);
        }
    }

    /// <summary>
    /// Stars from cumulative time limits, starting at the full count and losing one per limit
    /// passed. With limits [10, 20, 30], a time of 25 passes the first sum (10) and stays within
    /// the second sum (30), giving 2 stars; a time of 5 gives 3 and a time of 70 gives 0. A -1
    /// entry returns the stars remaining at that point whatever the time.
    /// </summary>
    public int QuestStars(float questTime) {

        if (!data.isBaseQuest) {
            return 0;
        }

        if (data.starRelativeTimes == null) {
            return 0;
        }

        var sumStarTime = 0f;
        var starCount = data.starRelativeTimes.Length;
        foreach (var starTime in data.starRelativeTimes) {
            if (starTime == -1f) {
                return starCount;
            }
            sumStarTime += starTime;
            

            if (questTime <= sumStarTime) {
                return starCount;
            }

            starCount--;
            
        }

        return 0;
    }

    public virtual void ShowHelp() {
        
    }

    /// <summary>
    /// Only schedules the inbox phase; the real work runs in _PrepareToInbox on the next DoUpdate.
    /// </summary>
    public virtual void Inbox() {
        Reset();
        _state = QuestStates.PrepareToInbox;
        _AddToUpdateList();
    }

    /// <summary>
    /// Only schedules the start; subscriptions, counter seeding and the start event happen in
    /// _PrepareToStart on the next DoUpdate.
    /// </summary>
    public virtual void Start() {
        Reset();
        _state = QuestStates.PrepareToStart;
        _AddToUpdateList();
    }

    /// <summary>
    /// Complete and Break only change the state; DoUpdate performs the transition on its next call.
    /// </summary>
    public virtual void Complete() {
        _state = QuestStates.PrepareToComplete;
    }

    public virtual void Break() {
        _state = QuestStates.Break;
    }

    /// <summary>
    /// Ends the quest right away, without waiting for ticks. It fires the break and finished events
    /// and leaves the update list, while _completed stays true.
    /// </summary>
    public void ForceComplete() {
        _completed = true;
        _Break();
        _None();
    }

    /// <summary>
    /// Clears progress and timing only. Subscriptions, the update-list flag, hold, the shop lock
    /// and the customer link are left as they are.
    /// </summary>
    public void Reset() {
        _completed = false;
        _dataUpdateInterval = 1;
        _lastDataUpdateTime = -1f;
        _timer = 0f;
        timesToCompleteCounter = 0;
        _startTime = 0f;
        _state = QuestStates.None;
        _groupIndex = -1;
        _starsTimout = false;
    }
    
    /// <summary>
    /// Each call runs one step for the current state. A completion takes three calls to leave the
    /// update list: PrepareToComplete, then Completed, then None.
    /// </summary>
    public void DoUpdate() {
        switch (_state) {
            case QuestStates.PrepareToInbox:
                _PrepareToInbox();
                break;
            case QuestStates.Inbox:
                _Inbox();
                break;
            case QuestStates.PrepareToStart:
                _PrepareToStart();
                break;
            case QuestStates.Started:
                _Started();
                break;
            case QuestStates.PrepareToComplete:
                _PrepareToComplete();
                break;
            case QuestStates.Completed:
                _Complete();
                break;
            case QuestStates.Break:
                _Break();
                break;
            case QuestStates.None:
                _None();
                break;
        }
    }

    public virtual void InitRandomBeforeStartEvent() {
        
    }

    /// <summary>
    /// Runs after the start and after each scene item-count change. It is skipped while strict
    /// child order forbids this quest. It locks the shop once, clamps the counter, notifies
    /// listeners and requests completion when the target is met, so a quest already satisfied at
    /// start completes on the next tick.
    /// </summary>
    public virtual void _CustomPrepareToStart() {
        if (!_CheckStrickFlow()) {
            return;
        }
        if (data.lockShop && !_shopLocked) {
            _shopLocked = true;
            GuiService.instance.guiManager.guiShopManager.lockedCounter++;
        }
        if (_timesToCompleteCounter > _data.timesToComplete) {
            timesToCompleteCounter = _data.timesToComplete;
        }
        _FireDataUpdated();
        if (_timesToCompleteCounter == _data.timesToComplete) {
            _state = QuestStates.PrepareToComplete;
        }
    }

    /// <summary>
    /// When the parent enforces child order, this quest may proceed only if it is the child at
    /// index childCompletedCounter or one of the children before it. With a counter of 2, children
    /// 0 to 2 pass and child 3 is blocked.
    /// </summary>
    protected bool _CheckStrickFlow() {
        if (parentQuest != null && parentQuest.data.strictChildQuestFlow) {
            if (parentQuest.cachedChildQuests[parentQuest.childCompletedCounter] != this) {
                for (var i = 0; i < parentQuest.childCompletedCounter; i++) {
                    if (parentQuest.cachedChildQuests[i] == this) {
                        return true;
                    }
                }
                return false;
            }
        }
        return true;
    }

    protected void _AddToUpdateList() {
        if (_update) {
            return;
        }
        _update = true;
        GameService.instance.questManager.AddToUpdateList(this);
    }

    protected void _RemoveFromUpdateList() {
        if (!_update) {
            return;
        }
        _update = false;
        GameService.instance.questManager.RemoveFromUpdateList(this);
    }

    /// <summary>
    /// Writes to the settings only when _questSettings was already resolved, because this reads the
    /// field rather than the lazy property.
    /// </summary>
    void _PrepareToInbox() {
        Reset();
        _startTime = GameService.instance.currentTime;
        _state = QuestStates.Inbox;
        if (_questSettings != null) {
            _questSettings.added = true;
        }
        _FireInboxQuest();
    }

    void _Inbox() {
        if (!_data.hasInboxState) {
            UnityEngine.Debug.LogError("BaseQuest._state := Inbox but _data.hasInboxState := false");
        }
        // An inbox quest that waits past inboxDueTime becomes Break; the next tick then runs
        // _Break, which fires the break and finished events.
        if (_Tick(_data.inboxDueTime)) {
            _state = QuestStates.Break;
            _FireInboxTimeoutQuest();
        }
    }

    /// <summary>
    /// The counter is seeded in order: Reset zeroes it, the scene item count overwrites it, then
    /// buy statistics and quest action statistics are added on top.
    /// </summary>
    void _PrepareToStart() {
        Reset();
        _Handlers(true);
        _state = QuestStates.Started;
        if (_questSettings != null) {
            _questSettings.started = true;
            _questSettings.startedTime = GameService.instance.currentTime;
        }
        _startTime = GameService.instance.currentTime;
        if (data.useStatistic) {
            if (data.pbdIndex == -1) {
                // The buy-descriptor index is looked up only once and written back into data, so
                // later starts reuse it.
                ShopService.instance.priceManager.FindBuyDescriptor(data.lot, out data.pbdIndex);
            }
            if (data.pbdIndex != -1) {
                GameService.instance.gameProgress.eventDispatcher.onItemCountOnSceneChanged += OnItemsCountChange;
                _timesToCompleteCounter = GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.GetItemCount(data.pbdIndex);
            }   
        }
        if (data.useBuyStatistic) {
            timesToCompleteCounter += ShopService.instance.shopManager.GetStatistic(data.lot);
        }
        if (data.useQuestActionStatistic) {
            var statisticManager = GameService.instance.statisticManager;
            if (statisticManager != null) {
                if (!data.useCommonActionStatistic) {
                    // The third argument is the amount still missing after the earlier seeding
                    // steps.
                    timesToCompleteCounter += statisticManager[data.lotStatistic, data.action, data.timesToComplete - _timesToCompleteCounter];
                } else {
                    timesToCompleteCounter += statisticManager[data.lotStatistic, data.action];
                }
            }
        }
        _FireStartQuest();
        _CustomPrepareToStart();
    }

    /// <summary>
    /// _timer advances only inside these branches, so a quest with neither limit keeps _timer at 0.
    /// </summary>
    void _Started() {
        if (_data.limitedTime) {
            if (_Tick(_data.dueTime)) {
                // The state is set to Break before the timeout event, so a quest with
                // successedOnTimeOut is switched to PrepareToComplete by _FireTimeoutQuest
                // instead.
                _state = QuestStates.Break;
                _FireTimeoutQuest();
            } else {
                // Throttles data updates to at most one per _dataUpdateInterval. With an interval
                // of 1 and a last update at 3.2, a timer of 4.1 does not fire but 4.2 does.
                if ((_lastDataUpdateTime == -1f) || (_timer - _lastDataUpdateTime) >= _dataUpdateInterval) {
                    _lastDataUpdateTime = _timer;
                    _FireDataUpdated();
                }
            }
        }

        // Runs even when the timeout branch above has just set Break. Once the star time runs out,
        // _starsTimout stops this branch for the rest of the run.
        if (_data.starsLimitedTime && _data.giveStars && !_starsTimout) {
            if (_TickStar(_data.starsDueTime)) {
                _starsTimout = true;
                _lastDataUpdateTime = _timer;
                _FireDataUpdated();
            } else {
                if ((_lastDataUpdateTime == -1f) || (_timer - _lastDataUpdateTime) >= _dataUpdateInterval) {
                    _lastDataUpdateTime = _timer;
                    _FireDataUpdated();
                }
            }
        }
    }

    /// <summary>
    /// Forces the counter to the target and unsubscribes from game events before it raises the
    /// complete event. The complete event then leads to the finished event, which releases the shop
    /// lock and the item-count listener.
    /// </summary>
    void _PrepareToComplete() {
        timesToCompleteCounter = data.timesToComplete;
        _FireDataUpdated();
        _Handlers(false);
        _state = QuestStates.Completed;
        _completed = true;
        if (_questSettings != null) {
            _questSettings.finished = true;
            _questSettings.onceCompleted = true;
            _questSettings.finishedTime = GameService.instance.currentTime;
        }
        _dataUpdateInterval = 1;
        _lastDataUpdateTime = -1f;
        _timer = 0f;
        _FireCompleteQuest();
    }

    void _Complete() {
        _state = QuestStates.None;
    }

    /// <summary>
    /// Only sets None; the next DoUpdate removes the quest from the update list through _None.
    /// </summary>
    void _Break() {
        _state = QuestStates.None;
        if (_questSettings != null) {
            _questSettings.finished = true;
            _questSettings.breaked = true;
            _questSettings.finishedTime = GameService.instance.currentTime;
        }
        _FireBreakQuest();
    }
    
    void _None() {
        _RemoveFromUpdateList();
    }

    /// <summary>
    /// Sets the counter to the new absolute count for this quest's item and adds nothing to it. The
    /// completion check then runs on every call, whatever the item.
    /// </summary>
    protected virtual void OnItemsCountChange(int pbdIndex, int oldValue, int newValue) {
        if (pbdIndex == data.pbdIndex) {
            timesToCompleteCounter = newValue; 
        }
        _CustomPrepareToStart();
    }

    /// <summary>
    /// _Tick and _TickStar both recompute _timer as current time minus _startTime and report
    /// whether the target has been reached.
    /// </summary>
    bool _Tick(float targetTime) {        
        _timer = GameService.instance.currentTime - _startTime;
        if (_timer >= targetTime) {
            return true;
        }
        return false;
    }

    bool _TickStar(float targetTime) {        
        _timer = GameService.instance.currentTime - _startTime;
        if (_timer >= targetTime) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only when the requested state differs from the flag, so repeated calls never subscribe
    /// twice.
    /// </summary>
    protected void _Handlers(bool addHandlers) {
        if (addHandlers == _handlersWereAdded) {
            return;
        }
        _handlersWereAdded = addHandlers;
        _Handlers_Dirty(addHandlers);
    }

    public void RemoveHandlers() {
        _Handlers(false);
    }

    /// <summary>
    /// Bypasses the flag check; the serialization constructor needs this because the flag is
    /// already restored as true.
    /// </summary>
    protected void _Handlers_Dirty(bool addHandlers) {
        _CustomHandlers(GameService.instance.gameProgress.eventDispatcher, addHandlers);
    }

    /// <summary>
    /// Subscribes OnGameEvent to every event category mapped from this quest's type. Subclasses
    /// override this to change which events they listen to.
    /// </summary>
    protected virtual void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) {
        var categories = QuestsService.S_QuestTypeToGameEventCategory(_data.questType);
        
        if (addHandlers) {
            eventDispatcher[categories] += OnGameEvent;
        }
        else {
            eventDispatcher[categories] -= OnGameEvent;
        }
    }

    /// <summary>
    /// Must write exactly the keys that the serialization constructor reads; a field added here
    /// also needs a matching read there.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue(INT32_UID, _uid);
        info.AddValue(QUEST_STATE, _state);
        info.AddValue(QUEST_DESCRIPTOR_DATA, _data);
        info.AddValue(BOOL_HANDLERS, _handlersWereAdded);
        info.AddValue(BOOL_HOLD, _hold);
        info.AddValue(INT32_TIME_TO_COMPLETE_COUNTER, _timesToCompleteCounter);
        info.AddValue(BOOL_COMPLETED, _completed);
        info.AddValue(INT32_QUEST_SETTINGS_INDEX, _questSettingsIndex);
        info.AddValue(BOOL_UPDATE, _update);
        info.AddValue(INT32_GROUPINDEX, _groupIndex);
        info.AddValue(FLOAT_START_TIME, _startTime);
        info.AddValue(QUEST_CUSTOMER_TYPE, _questCustomerType);
        info.AddValue(BOOL_STARS_TIMEOUT, _starsTimout);
        info.AddValue(BOOL_ANIMATING_CRYSTALS, _animatingCrystals);
        info.AddValue(INT32_QUEST_CUSTOMER_UID, _questCustomerUid);
        info.AddValue(INT32_DATA_UPDATE_INTERVAL, _dataUpdateInterval);
    }
    
    /// <summary>
    /// Each notification has a fixed entry point that passes this quest and a virtual overload that
    /// subclasses can override.
    /// </summary>
    protected void _FireStartQuest() {
        _FireStartQuest(this);
    }

    protected virtual void _FireStartQuest(BaseQuest quest) {
        if (_onStartQuest != null) {
            _onStartQuest(quest);
        }
    }

    protected void _FireInboxQuest() {
        _FireInboxQuest(this);
    }

    protected virtual void _FireInboxQuest(BaseQuest quest) {
        if (_onInboxQuest != null) {
            _onInboxQuest(quest);
        }
    }

    protected void _FireBreakQuest() {
        _FireBreakQuest(this);
    }

    /// <summary>
    /// A break also counts as finishing, so listeners of the finished event see both break and
    /// complete.
    /// </summary>
    protected virtual void _FireBreakQuest(BaseQuest quest) {
        if (_onBreakQuest != null) {
            _onBreakQuest(quest);
        }
        _FireFinishedQuest();
    }
    
    protected void _FireTimeoutQuest() {
        _FireTimeoutQuest(this);
    }

    /// <summary>
    /// With successedOnTimeOut, a timeout completes the quest and the timeout listeners are not
    /// called.
    /// </summary>
    protected virtual void _FireTimeoutQuest(BaseQuest quest) {
        if (data.successedOnTimeOut) {
            quest.Complete();
            return; 
        }
        if (_onTimeoutQuest != null) {
            _onTimeoutQuest(quest);
        }
    }

    protected void _FireInboxTimeoutQuest() {
        _FireInboxTimeoutQuest(this);
    }

    protected virtual void _FireInboxTimeoutQuest(BaseQuest quest) {
        if (_onInboxTimeoutQuest != null) {
            _onInboxTimeoutQuest(quest);
        }
    }
    
    protected void _FireCompleteQuest() {
        _FireCompleteQuest(this);
    }

    protected virtual void _FireCompleteQuest(BaseQuest quest) {
        if (_onCompleteQuest != null) {
            _onCompleteQuest(quest);
        }
        _FireFinishedQuest();
    }

    protected void _FireDataUpdated() {
        _FireDataUpdated(this);
    }

    protected virtual void _FireDataUpdated(BaseQuest quest) {
        if (_onDataUpdated != null) {
            _onDataUpdated(quest);
        }
    }

    /// <summary>
    /// Gives back this quest's share of the shop lock exactly once before the finished event fires.
    /// </summary>
    protected void _FireFinishedQuest() {
        if (_shopLocked) {
            _shopLocked = false;
            GuiService.instance.guiManager.guiShopManager.lockedCounter--;
        }
        _FireFinishedQuest(this);
    }

    protected virtual void _FireFinishedQuest(BaseQuest quest) {
        if (_onFinishedQuest != null) {
            _onFinishedQuest(quest);
        }
        // Stops listening to scene item counts, which _PrepareToStart subscribed to whenever
        // pbdIndex was found.
        if (data.pbdIndex != -1) {
            GameService.instance.gameProgress.eventDispatcher.onItemCountOnSceneChanged -= OnItemsCountChange;
        }
    }
}
