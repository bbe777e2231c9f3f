/*
 * Records per-lot, per-action counts from game Action events, and tracks pots and pot stands for
 * queries, alongside a component that compares money changes against a threshold. StatisticManager
 * subscribes OnGameEvent once through _Handlers. Each event's lot, action and count go to that
 * lot's LotStatistic, which adds the count to both a running total and a consumable quest counter.
 * The serialized lists hold the data, and the dictionaries are rebuilt from them on first use.
 * Pots move between free and used lists and are searched in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using Service;

public class SalesManager : MonoBehaviour
{
    public float moneyThreshold;

    void Start ()
    {

    }

    void OnMoneyChanges(float oldValue, float newValue)
    {
        if (newValue < moneyThreshold)
        {
            if (_CheckStatistic())
            {
                _StartSales();
            }
        }
    }

    bool _CheckStatistic()
    {
        return false;
    }

    void _StartSales()
    {

    }
}

[System.Serializable]
public class ActionStatistic
{
    /// <summary>
    /// Both counters start at 0; the key is a new AvailableAction built from the argument.
    /// </summary>
    public ActionStatistic(AvailableAction action)
    {
        _actionCount = 0;
        _actionQuestCount = 0;
        _action = new AvailableAction(action);
    }

    public AvailableAction uid
    {
        get
        {
            return _action;
        }
    }

    public int actionCount
    {
        get
        {
            return _actionCount;
        }
        set
        {
            _actionCount = value;
        }
    }

    public int actionQuestCount
    {
        get
        {
            return _actionQuestCount;
        }
        set
        {
            _actionQuestCount = value;
        }
    }

    /// <summary>
    /// Public so Unity serializes these fields; the properties above are not serialized.
    /// </summary>
    public int _actionCount;

    public int _actionQuestCount;

    public AvailableAction _action;
}

[System.Serializable]
public class LotStatistic
{
    /// <summary>
    /// Created on first access because neither the constructor nor a field initializer creates the
    /// list.
    /// </summary>
    private List<ActionStatistic> actionStatistics
    {
        get
        {
            if (_actionStatistics == null)
            {
                _actionStatistics = new List<ActionStatistic>();
            }
            return _actionStatistics;
        }
    }

    /// <summary>
    /// Built lazily from the serialized list. Unity does not serialize dictionaries, so this cache
    /// exists only at runtime and must stay in step with actionStatistics, as UpdateStatistic does
    /// by adding to both.
    /// </summary>
    private Dictionary<AvailableAction, ActionStatistic> cachedActionStatistics
    {
        get
        {
            if (_cachedActionStatistics == null)
            {
                _cachedActionStatistics = _InitCache(actionStatistics);
            }
            return _cachedActionStatistics;
        }
    }

    public LotStatistic(Lot lot)
    {
        _lot = new Lot(lot);
    }

    /// <summary>
    /// Total count recorded for the action, or 0 if never recorded; reading changes nothing.
    /// </summary>
    public int this[AvailableAction action]
    {
        get
        {
            ActionStatistic actionStatistic = null;
            if (cachedActionStatistics.TryGetValue(action, out actionStatistic))
            {
                return actionStatistic.actionCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Reading this indexer consumes quest progress: it returns up to maxResult and subtracts that
    /// from actionQuestCount. With 5 recorded and maxResult 3 it returns 3 and leaves 2, so a
    /// second read returns 2.
    /// </summary>
    public int this[AvailableAction action, int maxResult]
    {
        get
        {
            ActionStatistic actionStatistic = null;
            if (cachedActionStatistics.TryGetValue(action, out actionStatistic))
            {
                var result = actionStatistic.actionQuestCount;
                if (result > maxResult)
                {
                    result = maxResult;
                }
                actionStatistic.actionQuestCount -= result;
                return result;
            }
            return 0;
        }
    }

    public Lot uid
    {
        get
        {
            return _lot;
        }
    }

    public void UpdateStatistic(AvailableAction action, int count)
    {
        ActionStatistic actionStatistic = null;
        if (!cachedActionStatistics.TryGetValue(action, out actionStatistic))
        {
            actionStatistic = new ActionStatistic(action);
            cachedActionStatistics.Add(action, actionStatistic);
            actionStatistics.Add(actionStatistic);
        }

        actionStatistic.actionCount += count;
        actionStatistic.actionQuestCount += count;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if two stored entries have equal uid keys, so the
    /// list must not hold duplicates.
    /// </summary>
    private Dictionary<AvailableAction, ActionStatistic> _InitCache(List<ActionStatistic> cachingData)
    {
        var cachedData = new Dictionary<AvailableAction, ActionStatistic>(cachingData.Count);
        foreach (var lotStatistic in cachingData)
        {
            cachedData.Add(lotStatistic.uid, lotStatistic);
        }
        return cachedData;
    }

    public List<ActionStatistic> _actionStatistics;

    public Lot _lot;

    private Dictionary<AvailableAction, ActionStatistic> _cachedActionStatistics;
}

[System.Serializable]
public class StatisticManager
{
    public List<LotStatistic> _lotStatistics;

    public bool _handlersWereAdded;

    /// <summary>
    /// AddFreePot and AddUsedPot keep the free and used lists disjoint by removing the pot from the
    /// other list and skipping duplicates.
    /// </summary>
    private List<Pot> freePots
    {
        get
        {
            if (_freePots == null)
            {
                _freePots = new List<Pot>();
            }
            return _freePots;
        }
    }

    private List<Pot> usedPots
    {
        get
        {
            if (_usedPots == null)
            {
                _usedPots = new List<Pot>();
            }
            return _usedPots;
        }
    }

    private List<PotStand> potStands
    {
        get
        {
            if (_potStands == null)
            {
                _potStands = new List<PotStand>();
            }
            return _potStands;
        }
    }

    private List<Pot> _freePots;
    private List<Pot> _usedPots;
    private List<PotStand> _potStands;

    private List<LotStatistic> lotStatistics
    {
        get
        {
            if (_lotStatistics == null)
            {
                _lotStatistics = new List<LotStatistic>();
            }
            return _lotStatistics;
        }
    }

    private Dictionary<Lot, LotStatistic> cachedLotStatistics
    {
        get
        {
            if (_cachedLotStatistics == null)
            {
                _cachedLotStatistics = _InitCache(lotStatistics);
            }
            return _cachedLotStatistics;
        }
    }

    /// <summary>
    /// Total count for the action on this lot, or 0 when either was never recorded.
    /// </summary>
    public int this[Lot lot, AvailableAction action]
    {
        get
        {
            LotStatistic lotStatistic = null;
            if (cachedLotStatistics.TryGetValue(lot, out lotStatistic))
            {
                return lotStatistic[action];
            }
            return 0;
        }
    }

    /// <summary>
    /// Reading consumes up to diff quest counts from the lot's action statistic.
    /// </summary>
    public int this[Lot lot, AvailableAction action, int diff]
    {
        get
        {
            LotStatistic lotStatistic = null;
            if (cachedLotStatistics.TryGetValue(lot, out lotStatistic))
            {
                return lotStatistic[action, diff];
            }
            return 0;
        }
    }

    public void Init()
    {
        _Handlers(true);
    }

    public void Deinit()
    {
        _Handlers(false);
    }

    public void RegisterPotStand(PotStand potStand)
    {
        potStands.Add(potStand);
    }

    public void UnregisterPotStand(PotStand potStand)
    {
        potStands.Remove(potStand);
    }

    public void ShowPotStandsFreePlaces(bool show)
    {
        foreach (var potStand in potStands)
        {
            potStand.ShowFreePlaces(show);
        }
    }

    /// <summary>
    /// Returns the first used pot whose plant's fruit is in the list, or any used pot when the list
    /// contains FruitTypes.Any. Each used pot is dereferenced down to its child plant's data model,
    /// so used pots need a planted child controller.
    /// </summary>
    public Pot GetPotWithPlant(List<FruitTypes> fruitTypes)
    {
        foreach (var pot in usedPots)
        {
            var plant = pot.potActionController.childPlantActionController.dataModel.plant;

            if (!fruitTypes.Contains(plant.fruit) && !fruitTypes.Contains(FruitTypes.Any))
            {
                continue;
            }

            return pot;
        }
        return null;
    }

    public Pot GetPotWithPlant(FruitTypes fruitType)
    {
        foreach (var pot in usedPots)
        {
            var plant = pot.potActionController.childPlantActionController.dataModel.plant;

            if (plant.fruit != fruitType && fruitType != FruitTypes.Any)
            {
                continue;
            }

            return pot;
        }
        return null;
    }

    /// <summary>
    /// First used pot with a matching plant that also offers an action SoftEquals to the given one.
    /// </summary>
    public Pot GetPotWithPlantAction(FruitTypes fruitType, AvailableAction availableAction)
    {
        foreach (var pot in usedPots)
        {
            var plant = pot.potActionController.childPlantActionController.dataModel.plant;

            if (plant.fruit != fruitType && fruitType != FruitTypes.Any)
            {
                continue;
            }

            foreach (var action in pot.potActionController.availableActionsList)
            {
                if (action.availableAction.SoftEquals(availableAction))
                {
                    return pot;
                }
            }
        }
        return null;
    }

    public Pot GetPotFamily(FruitFamilyTypes familyType, bool isFree)
    {
        if (isFree)
        {
            return _GetPotFamily(familyType, freePots);
        }
        else
        {
            return _GetPotFamily(familyType, usedPots);
        }
    }

    /// <summary>
    /// A disallowed entry wins over an allowed one, and Any in disallowedSeeds excludes the pot for
    /// every family. Any in allowedSeeds accepts every family not disallowed.
    /// </summary>
    private Pot _GetPotFamily(FruitFamilyTypes familyType, List<Pot> pots)
    {
        foreach (var pot in pots)
        {
            if (pot.disallowedSeeds.Contains(familyType) || pot.disallowedSeeds.Contains(FruitFamilyTypes.Any))
            {
                continue;
            }

            if (pot.allowedSeeds.Contains(familyType) || pot.allowedSeeds.Contains(FruitFamilyTypes.Any))
            {
                return pot;
            }
        }
        return null;
    }

    public Pot GetPot(PotTypes potType, bool isFree)
    {
        if (isFree)
        {
            return _GetPot(potType, freePots);
        }
        else
        {
            return _GetPot(potType, usedPots);
        }
    }

    public void AddFreePot(Pot pot)
    {
        usedPots.Remove(pot);
        if (!freePots.Contains(pot))
        {
            freePots.Add(pot);
        }
    }

    public void AddUsedPot(Pot pot)
    {
        freePots.Remove(pot);
        if (!usedPots.Contains(pot))
        {
            usedPots.Add(pot);
        }
    }

    /// <summary>
    /// Drops the pot from both lists; List.Remove does nothing when the pot is absent.
    /// </summary>
    public void RemovePot(Pot pot)
    {
        freePots.Remove(pot);
        usedPots.Remove(pot);
    }

    private Pot _GetPot(PotTypes potType, List<Pot> pots)
    {
        foreach (var pot in pots)
        {
            if (pot.potType == potType)
            {
                return pot;
            }
        }
        return null;
    }

    /// <summary>
    /// Null lots are ignored. A lot's first event creates its LotStatistic and adds it to both the
    /// cache and the serialized list, keeping them in step.
    /// </summary>
    public void UpdateStatistic(Lot lot, AvailableAction action, int count)
    {
        if (lot == null)
        {
            return;
        }

        LotStatistic lotStatistic = null;
        if (!cachedLotStatistics.TryGetValue(lot, out lotStatistic))
        {
            lotStatistic = new LotStatistic(lot);
            cachedLotStatistics.Add(lot, lotStatistic);
            lotStatistics.Add(lotStatistic);
        }
        lotStatistic.UpdateStatistic(action, count);
    }

    private Dictionary<Lot, LotStatistic> _InitCache(List<LotStatistic> cachingData)
    {
        var cachedData = new Dictionary<Lot, LotStatistic>(cachingData.Count);
        foreach (var lotStatistic in cachingData)
        {
            cachedData.Add(lotStatistic.uid, lotStatistic);
        }
        return cachedData;
    }

    /// <summary>
    /// Records every event delivered for the Action category, without filtering by event kind.
    /// </summary>
    private void OnGameEvent(GameEvent gameEvent)
    {
        UpdateStatistic(gameEvent.lot, gameEvent.action, gameEvent.count);
    }

    /// <summary>
    /// _handlersWereAdded makes Init and Deinit idempotent: repeating either call does nothing, so
    /// this path never adds the handler twice.
    /// </summary>
    private void _Handlers(bool addHandlers)
    {
        if (_handlersWereAdded == addHandlers)
        {
            return;
        }
        _handlersWereAdded = addHandlers;

        _Handlers_Dirty(addHandlers);
    }

    private void _Handlers_Dirty(bool addHandlers)
    {
        if (addHandlers)
        {
            GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] += OnGameEvent;
        }
        else
        {
            GameService.instance.gameProgress.eventDispatcher[GameEventCategories.Action] -= OnGameEvent;
        }
    }

    private Dictionary<Lot, LotStatistic> _cachedLotStatistics;
}
