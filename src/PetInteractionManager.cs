using UnityEngine;
using Service;

public class PetInteractionManager : BaseBehaviour
{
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

	protected override void _Update ()
	{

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
	
	private Pet _crow;
}
