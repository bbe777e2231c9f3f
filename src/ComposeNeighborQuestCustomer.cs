/*
 * Runs a neighbor quest customer that swaps its pool of normal quests in groups, following the
 * events of the service's base quest customer. When the base customer starts a quest whose
 * settings index differs from the current group's baseQuestIndex, _NextQuestsGroup loads the group
 * at that index and resets the finished counter. On each update, _ProcessQuestSettings passes to
 * _ProcessNormalQuests, which calls the inherited processing only after a random interval taken
 * from the group has passed. A restart of the base quest breaks the added quests and pauses
 * processing until the base quest starts again. _Init attaches the handlers at once, or later if
 * the base customer does not exist yet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Quests/Customers/ComposeNeighborQuestCustomer")]
public class ComposeNeighborQuestCustomer : NeighborQuestCustomer
{
    /// <summary>
    /// _Awake stores this index minus one, so the parameterless _NextQuestsGroup, which adds one,
    /// lands on it; an out-of-range value gives -1 instead.
    /// </summary>
    public int                      startGroupIndex;
    /// <summary>
    /// The array is indexed by the base quest's settingsIndex, because OnStartBaseQuest passes that
    /// index straight to _NextQuestsGroup.
    /// </summary>
    public QuestSettingsGroup[]     questSettingsOrderedGroups;

    protected int       _finishedQuestCounter;
    /// <summary>
    /// -1 means no group has been loaded; OnStartQuest copies this value into each started quest's
    /// groupIndex.
    /// </summary>
    protected int       _currentGroupIndex = -1;
    protected QuestSettingsGroup    _cachedCurrentGroup;

    /// <summary>
    /// The timer collects update intervals; the appear time starts at 0, so the first check passes
    /// at once.
    /// </summary>
    protected float     _normalQuestTimer;
    protected float     _normalQuestAppearTime;

    /// <summary>
    /// True from a base quest restart until the next base quest start; while it is set,
    /// _ProcessQuestSettings does nothing.
    /// </summary>
    protected bool      _restarting;

    public override int maxStars
    {
        get
        {
            // Adds up the stars of every group's normal settings; a null array gives 0.
            int res = 0;
            if (questSettingsOrderedGroups != null)
            {
                foreach (QuestSettingsGroup group in questSettingsOrderedGroups)
                {
                    res += _GetStarsFromSettings(group.normalQuestSettings);
                }
            }

            return res;
        }
    }

    private void    OnRestartBaseQuest(BaseQuest quest)
    {
        // Added quests are broken first, then processing is paused.
        BreakAllAddedQuests();
        _restarting = true;
    }

    private void    OnStartBaseQuest(BaseQuest quest)
    {
        _restarting = false;

        // For example, if the current group has baseQuestIndex 1 and base quest 2 starts, group 2
        // is loaded; starting base quest 1 again keeps the group and its counter.
        if (_cachedCurrentGroup == null || _cachedCurrentGroup.baseQuestIndex != quest.settingsIndex)
        {
            _allQuestsAdded = false;
            _NextQuestsGroup(quest.settingsIndex);
        }
    }

    private void    OnFinishBaseQuest(BaseQuest quest)
    {
        // Finishing the current group's base quest clears _allQuestsAdded, so _ProcessNormalQuests
        // can add quests again.
        if(_cachedCurrentGroup != null && quest.settingsIndex == _cachedCurrentGroup.baseQuestIndex)
        {
            _allQuestsAdded = false;
        }
    }

    protected override void _QuestHandlers(BaseQuest quest, bool addHandlers)
    {
        base._QuestHandlers(quest, addHandlers);

        // OnStartQuest is attached and detached in the same way as the inherited handlers.
        if (addHandlers)
            quest.onStartQuest += OnStartQuest;
        else
            quest.onStartQuest -= OnStartQuest;
    }

    protected override void    OnStartQuest(BaseQuest quest)
    {
        // The group index is set before the base handler runs, so the quest already carries it
        // there.
        quest.groupIndex = _currentGroupIndex;
        base.OnStartQuest(quest);
    }

    protected override void OnFinishQuest(BaseQuest quest)
    {
        // The counter covers only the current group; _NextQuestsGroup resets it and
        // _ProcessQuestSettings compares it with questSettings.Length.
        _finishedQuestCounter++;
        base.OnFinishQuest(quest);
    }

    protected override float    _MoneyPrizeScale(Service.FruitTypes fruit, BaseQuest quest)
    {
        // A quest from another group uses that group's scales. If its fruit is not listed there,
        // or its index is out of range, the lookup falls through to the current scales. A quest
        // with groupIndex -1 gets 1.
        if (_currentGroupIndex != quest.groupIndex)
        {
            if(quest.groupIndex != -1)
            {
                if (questSettingsOrderedGroups != null && questSettingsOrderedGroups.Length > 0 && questSettingsOrderedGroups.Length > quest.groupIndex)
                {
                    MoneyPrizeScale[] scales = questSettingsOrderedGroups[quest.groupIndex].moneyPrizeScales;
                    foreach (MoneyPrizeScale scale in scales)
                    {
                        if (scale.fruit == fruit)
                            return scale.scale;
                    }
                }
            }
            else
            {
                return 1f;
            }
        }

        if (moneyPrizeScales == null)
            return 1f;

        if (_cachedMoneyPrizeScales == null)
        {
            _cachedMoneyPrizeScales = new Dictionary<Service.FruitTypes, MoneyPrizeScale>(moneyPrizeScales.Length);
            foreach (MoneyPrizeScale prizeScale in moneyPrizeScales)
            {
                // If a fruit is listed more than once, its first entry wins.
                if (!_cachedMoneyPrizeScales.ContainsKey(prizeScale.fruit))
                    _cachedMoneyPrizeScales.Add(prizeScale.fruit, prizeScale);
            }
        }

        MoneyPrizeScale cachedScale;
        if (_cachedMoneyPrizeScales.TryGetValue(fruit, out cachedScale))
            return cachedScale.scale;

        return 1f;
    }

    private void    _NextQuestsGroup(int baseQuestIndex)
    {
        // An out-of-range index empties questSettings and drops the cached group, but leaves
        // _currentGroupIndex and questLimit unchanged.
        if (baseQuestIndex >= questSettingsOrderedGroups.Length || baseQuestIndex < 0)
        {
            questSettings = new QuestSettings[] { };

            if (_cachedCurrentGroup != null)
            {
                _cachedCurrentGroup = null;
            }
            return;
        }

        _cachedCurrentGroup = questSettingsOrderedGroups[baseQuestIndex];
        questLimit          = _cachedCurrentGroup.questLimit;
        questSettings       = _cachedCurrentGroup.normalQuestSettings;
        _finishedQuestCounter = 0;
        moneyPrizeScales    = _cachedCurrentGroup.moneyPrizeScales;
        // The inherited reset flag is set whenever the moneyPrizeScales array is replaced.
        resetCachedMoneyPrizeScales = true;

        _currentGroupIndex = baseQuestIndex;
    }

    private void    _NextQuestsGroup()
    {
        _NextQuestsGroup(_currentGroupIndex + 1);
    }

    protected override void _ProcessQuestSettings(float updateTimeIntervalCounter)
    {
        // With 3 settings, processing runs while 0 to 3 quests have finished and stops after the
        // fourth finish.
        if (!_restarting && _finishedQuestCounter <= questSettings.Length)
        {
            _ProcessNormalQuests(updateTimeIntervalCounter);

            if (_cachedCurrentGroup == null || _cachedCurrentGroup.normalQuestSettings == null)
                return;

		}
    }

    private void    _ProcessNormalQuests(float updateTimeIntervalCounter)
    {
        if (_allQuestsAdded)
            return;

        if (questSettings == null || questSettings.Length == 0)
            return;

        // Example: with an appear time of 5 and updates of 2, the third update reaches 6, the base
        // class gets 6, and a new interval is drawn.
        _normalQuestTimer += updateTimeIntervalCounter;
        if (_normalQuestTimer < _normalQuestAppearTime)
            return;

        base._ProcessQuestSettings(_normalQuestTimer);

		// The next wait is drawn between the current group's minimum and maximum intervals.
		_normalQuestAppearTime = UnityEngine.Random.Range(_cachedCurrentGroup.minNormalTimeInterval, _cachedCurrentGroup.maxNormalTimeInterval);
		_normalQuestTimer       = 0f;
    }

    protected override void _Awake()
    {
        base._Awake();
        
        // An index outside the array gives -1 instead of a group.
        if (startGroupIndex < 0 || startGroupIndex >= questSettingsOrderedGroups.Length)
        {
            _currentGroupIndex = -1;
        }
        else
        {
            _currentGroupIndex = startGroupIndex - 1;
        }
    }

    protected override void _InitCustomerType()
    {
        // A type that is already set is kept; only None becomes Compose.
        if (_questCustomerType == QuestCustomerTypes.None)
            _questCustomerType = QuestCustomerTypes.Compose;
    }

    protected override void _Init()
    {
        QuestCustomer baseQC = Service.QuestsService.instance.baseQuestCustomer;
        // The base customer may not exist yet, so subscribing waits for the service event.
        if (baseQC == null)
        {
            Service.QuestsService.instance.onInitBaseQuestCustomer += InitBaseQuestCustomerHandler;
        }
        else
        {
            _AddBaseQuestCustonerHandlers();
        }

        base._Init();
    }

    private void InitBaseQuestCustomerHandler()
    {
        // The handler removes itself first, so it adds the base handlers only once.
        Service.QuestsService.instance.onInitBaseQuestCustomer -= InitBaseQuestCustomerHandler;
        _AddBaseQuestCustonerHandlers();
    }

    private void _AddBaseQuestCustonerHandlers()
    {
        QuestCustomer baseQC = Service.QuestsService.instance.baseQuestCustomer;

        baseQC.onStartQuest 	+= OnStartBaseQuest;
        baseQC.onFinishQuest 	+= OnFinishBaseQuest;
        baseQC.onRestartQuest 	+= OnRestartBaseQuest;
    }

    protected override void Statistic()
    {
       
    }

    protected override void _OnDestroy()
    {
        // Unsubscribes from the base customer, if one exists, before the inherited teardown runs.
        QuestCustomer baseQC = Service.QuestsService.instance.baseQuestCustomer;
        if (baseQC != null)
        {
            baseQC.onStartQuest -= OnStartBaseQuest;
            baseQC.onFinishQuest -= OnFinishBaseQuest;
            baseQC.onRestartQuest -= OnRestartBaseQuest;
        }

        base._OnDestroy();
    }
}
