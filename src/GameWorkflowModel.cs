using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEngine;
using UnityEditor;
#else
using UnityEngine;
#endif

public class GameWorkflowModel
{
	#region Conpilation fields

	public bool _isLoadedProfile;

	public bool _startingGame = true;
	public bool _isMainMenu = true;
	public int _currentComicsCallIndex;
	public string _mainMenu;
	public RoofTypes _currentRoofType = RoofTypes.American_1;
	public LevelTypes _currentLevelType = LevelTypes.Level_1;
	public bool teleportToRoof = false;

	private int _startFullscreenWidth = Screen.currentResolution.width;
	private int _startFullscreenHeight = Screen.currentResolution.height;

	#endregion

	public bool _configConstructed;

    private Roof _cachedPreviousRoof, _cachedCurrentRoof, _cachedNextRoof;
    private Roof _lastFoundRoof;
    
	public Dictionary<string, Roof> roofs = new Dictionary<string, Roof>();

	public RoofTypes currentRoofType
	{
		get
		{
			return _currentRoofType;
		}
		set
		{
			if (_currentRoofType != value)
			{
				_cachedPreviousRoof = null;
				_cachedCurrentRoof = null;
				_cachedNextRoof = null;
			}
			_currentRoofType = value;
		}
	}

	public LevelTypes currentLevelType
	{
		get
		{
			return _currentLevelType;
		}
		set
		{
			if (_currentLevelType != value)
			{
				_cachedPreviousRoof = null;
				_cachedCurrentRoof = null;
				_cachedNextRoof = null;
			}
			_currentLevelType = value;
		}
	}

    public Roof previousRoof
    {
        get
        {
            if (_cachedPreviousRoof == null && currentRoof != null)
                _cachedPreviousRoof = this[currentRoof.previousRoof];
            return _cachedPreviousRoof;
        }
    }

    public Roof currentRoof
    {
        get
        {
            if (_cachedCurrentRoof == null)
                _cachedCurrentRoof = this[currentRoofType, currentLevelType];
            return _cachedCurrentRoof;
        }
        set
        {
            if (value == null) return;
            currentRoofType = value.roofType;
            currentLevelType = value.levelType;
        }
    }

	public Roof nextRoof
	{
		get
		{
            if (_cachedNextRoof == null && currentRoof != null)
                _cachedNextRoof = this[currentRoof.nextRoof];
            return _cachedNextRoof;
        }
    }

    public Roof this[string roofName]
    {
        get
        {
            if (_lastFoundRoof != null && _lastFoundRoof.name == roofName)
                return _lastFoundRoof;

            if (roofs.ContainsKey(roofName))            
                return _lastFoundRoof = roofs[roofName];

            return null;
        }
    }

    public Roof this[RoofTypes rType, LevelTypes lType]
    {
		get
		{
            if (_lastFoundRoof != null &&
                _lastFoundRoof.roofType == rType &&
                _lastFoundRoof.levelType == lType)
                return _lastFoundRoof;

			if (rType == currentRoofType && lType == currentLevelType && _cachedCurrentRoof != null)
				return currentRoof;

			foreach (var roof in roofs.Values)
			{
				if (roof.roofType == rType && roof.levelType == lType)
					{ return _lastFoundRoof = roof;	}
			}
		    return null;
		}
    }

	/// <summary>
	/// Действия при запуске. Когда не кратим игру.
	/// </summary>
	public bool isMainMenu
	{
		get { return _isMainMenu; }
		set { _isMainMenu = value;}
	}

	public string mainMenu
	{
		get { return _mainMenu; }
		set { _mainMenu = value; }
	}

	public bool startingGame
	{
		get { return _startingGame; }
		set { _startingGame = value; }
	}

	public int startFullscreenWidth { get { return _startFullscreenWidth; } }
	public int startFullscreenHeight { get { return _startFullscreenHeight; } }

}
