/*
 * Serializable settings record for one crow: a CrowDescriptorData, an appearance time with a
 * relative-time flag and index, and private runtime state (a counter, activation and deactivation
 * flags with their times, an index, a normal flag). The class holds no logic. Every property
 * simply reads or writes its backing field, so callers own all ordering and consistency between
 * these values.
 */
using Service;

[System.Serializable]
public class CrowSettings
{
    public CrowDescriptorData descriptor;

    public float appearTimeInSeconds;

    public bool isRelativeTime;

    /// <summary>
    /// Defaults to -1, so an unset value differs from entry 0.
    /// </summary>
    public int relativeSettingsIndex = -1;

    /// <summary>
    /// Unity does not save private fields that lack SerializeField, so this runtime state starts
    /// from these initializers after loading.
    /// </summary>
    private float _appearTimeCounter = -1f;

    private bool _activated = false;
    private bool _deactivated = false;

    private float _activatedTime = 0f;
    private float _deactivatedTime = 0f;

    private bool _isNormal = false;

    private int _index;

    public int index
    {
        get
        {
            return _index;
        }
        set
        {
            _index = value;
        }
    }

    public float appearTimeCounter
    {
        get
        {
            return _appearTimeCounter;
        }
        set
        {
            _appearTimeCounter = value;
        }
    }

    public bool isNormal
    {
        get
        {
            return _isNormal;
        }
        set
        {
            _isNormal = value;
        }
    }

    public bool activated
    {
        get
        {
            return _activated;
        }
        set
        {
            _activated = value;
        }
    }

    public bool deactivated
    {
        get
        {
            return _deactivated;
        }
        set
        {
            _deactivated = value;
        }
    }

    public float activatedTime
    {
        get
        {
            return _activatedTime;
        }
        set
        {
            _activatedTime = value;
        }
    }

    public float deactivatedTime
    {
        get
        {
            return _deactivatedTime;
        }
        set
        {
            _deactivatedTime = value;
        }
    }
}
