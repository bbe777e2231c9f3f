using UnityEngine;
using System.Collections.Generic;
using Service;

public class PetInteractionManager : BaseBehaviour
{
	public List<CrowSettings> crowSettings = new List<CrowSettings>();

	public bool bowl
    {
        get
        {
            return this._bowl;
        }
        set
        {
            // The setter always stores false, whatever value is assigned.
            this._bowl = false;
        }
    }
	
	public bool ActivateCat()
	{
		this._initCat = true;
		
		return this._initCat;
	}
	
	/// <summary>
	/// Only sets the flag; it always returns true.
	/// </summary>
	public bool ActivateCrow()
	{
		this._initCrow = true;
		
		return this._initCrow;
	}

	/// <summary>
	/// Once the crow is activated, sends it in for the next entry when the level time passes the
	/// entry's appear time, or, with isRelativeTime, when that much time has passed since the entry
	/// relativeSettingsIndex was deactivated.
	/// </summary>
	protected override void _Update ()
	{
		CrowSettings settings = _initCrow ? crowSettings.Find(s => !s.activated) : null;
		if (settings == null)
		{
			return;
		}
		float time = GameService.instance.currentTime;
		if (settings.isRelativeTime)
		{
			CrowSettings previous = crowSettings[settings.relativeSettingsIndex];
			if (!previous.deactivated)
			{
				return;
			}
			time -= previous.deactivatedTime;
		}
		if (time < settings.appearTimeInSeconds)
		{
			return;
		}
		settings.activated = true;
		settings.activatedTime = GameService.instance.currentTime;
		_crow.data = settings.descriptor;
		_crow.onDeactivate = crow =>
		{
			settings.deactivated = true;
			settings.deactivatedTime = GameService.instance.currentTime;
		};
		_crow.Activate();
	}
    
	protected override void _Awake()
    {
		PetService.instance.petInteractionManager = this;
    }
	
	#region Properties
	private bool _bowl;
	#endregion
	#region Flags
	private bool _initCat;

	private bool _initCrow;
	#endregion

	private Pet _cat;
	
	[SerializeField]
	private PetCrow _crow;
}
