/*
 * Serializable per-plant data whose accessors fill in values lazily on first read, using -1, None
 * or null to mean not yet set. Reading startTimer stamps the current game time. fruitFamily and
 * maxRipe are looked up once and then kept in their backing fields, so assigned or serialized
 * values take priority over the lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PlantModel
{
    public Position _growPlace;
    public PlantStateManager _stateManager;
    [HideInInspector]
    public Service.FruitFamilyTypes _fruitFamily;

    public Service.FruitTypes _fruitType = Service.FruitTypes.None;

    [HideInInspector]
    public float _startTimer = -1.0f;
    [HideInInspector]
    public float _timerCounter = -1.0f;

    /// <summary>
    /// Because -1 means unset, the first read stamps the current game time, and assigning -1 makes
    /// the next read stamp it again.
    /// </summary>
    public float startTimer
    {
        get
        {
            if (_startTimer == -1.0f)
                _startTimer = Service.GameService.instance.currentTime;
            return _startTimer;
        }
        set
        {
            _startTimer = value;
        }
    }

    public float timerCounter
    {
        get
        {
            if (_timerCounter == -1.0f)
                _timerCounter = 0.0f;
            return _timerCounter;
        }
        set
        {
            _timerCounter = value;
        }
    }

    public Service.FruitTypes fruitType
    {
        get { return _fruitType; }
        set { _fruitType = value; }
    }

    public Service.FruitFamilyTypes fruitFamily
    {
        get
        {
            // A lookup that returns None is not cached, so the settings manager is asked again on
            // the next read.
            if (_fruitFamily == Service.FruitFamilyTypes.None)
            {
                _fruitFamily = Service.GameService.instance.fruitSettingsManager.GetFamily(fruitType);
            }
            return _fruitFamily;
        }
    }

    public Position growPlace
    {
        get
        {
            if (_growPlace == null)
                _growPlace = new Position();
            return _growPlace;
        }
    }

    public PlantStateManager stateManager
    {
        get
        {
            if (_stateManager == null)
                _stateManager = new PlantStateManager();
            return _stateManager;
        }
    }

    /// <summary>
    /// Computed on first read and not refreshed as harvests happen; assign the property to change
    /// it.
    /// </summary>
    private int _maxRipe = -1;
    public int maxRipe
    {
        get
        {
            if (_maxRipe == -1)
            {
                _maxRipe = _InitMaxRipe();
            }
            return _maxRipe;
        }
        set
        {
            _maxRipe = value;
        }
    }

    /// <summary>
    /// Counts the harvests still owed from the current state onward: for each GatherFruit state it
    /// adds required completions minus completions done. For example, states needing 3 with 1 done
    /// and 2 with 0 done give 2 + 2 = 4.
    /// </summary>
    private int _InitMaxRipe()
    {
        List<BaseState> states = stateManager.cachedPlantStates;
        int harvestsLeft = 0;
        {
            for (int i = stateManager.currentStateIndex, iLen = states.Count; i < iLen; ++i)
            {
                BaseState state = stateManager[i];
                if (state != null)
                {
                    if (state.stateDescriptor.stateType == PlantStateTypes.GatherFruit)
                    {
                        harvestsLeft += (state.stateDescriptor.stateSettings.timesToComplete - state.runtimeData.timesCounter);
                    }
                }
            }
        }
        return harvestsLeft;
    }
}
