/*
 * Scene component for one plant: it owns the PlantModel whose state manager runs the plant's
 * stages, and shows the status icon and weed sprite those stages ask for. _Awake links the manager
 * back to this plant and registers it in level statistics; each _Update tick advances the current
 * state, and _OnDestroy unregisters it and resets the parent pot's action controller. The
 * animation path in Update runs only when DEVExp is set. ripeCounter is kept at or below maxRipe.
 */
using Service;
using System;
using UnityEngine;

public class Plant : BaseBehaviour 
{
	public FruitTypes					fruit;
	public PlantModel					_model;

	public Vector3						growPlace	= new Vector3(2f, 11f, 0f);

	[HideInInspector]
	public int							_ripeCounter	= 0;

	private FruitFamilyTypes			_fruitFamily;
	private ActionController			_actionController;
	public int							_maxRipe		= 1;

    public bool DEVExp = false;

    public tk2dAnimatedSprite spriteStatusIcon = null;
    public void ShowStatusIcon(bool show)
    {
        if (!show)
        {
            spriteStatusIcon.renderer.enabled = false;    
        }
        else
        {
            // The icon is shown only for state types _UpdateIcon knows; it reads the manager's
            // current state, so the state being activated must already be current.
            spriteStatusIcon.renderer.enabled = _UpdateIcon(model.stateManager.currentState.stateDescriptor.stateType, spriteStatusIcon);
        }

    }

    public tk2dSprite spriteWeed = null;
    public void ShowWeed(bool show)
    {
        if (spriteWeed != null)
        {
            spriteWeed.renderer.enabled = show; 
        }
    }

    /// <summary>
    /// Each handled type plays a named animation and switches to a named sprite in the same
    /// collection, returning true; any other type, such as Grow, stops the sprite and returns
    /// false, which hides the icon.
    /// </summary>
    private bool _UpdateIcon(PlantStateTypes stateType, tk2dAnimatedSprite sprite)
    {
        switch (stateType)
        {
            case PlantStateTypes.GatherFruit:
                sprite.Play("basket");
                sprite.SwitchCollectionAndSprite(sprite.collection, sprite.collection.GetSpriteIdByName("ico-2-0000"));
                return true;
            case PlantStateTypes.NeedWater:
                sprite.Play("water");
                sprite.SwitchCollectionAndSprite(sprite.collection, sprite.collection.GetSpriteIdByName("ico-5-0000"));
                return true;
            case PlantStateTypes.Weed:
                sprite.Play("hoe");
                sprite.SwitchCollectionAndSprite(sprite.collection, sprite.collection.GetSpriteIdByName("hoe2"));
                return true;

            case PlantStateTypes.NeedSoil:
                sprite.Play("soil");
                sprite.SwitchCollectionAndSprite(sprite.collection, sprite.collection.GetSpriteIdByName("icon_meshok"));
                return true;

        }

        sprite.Stop();
        return false;
    }


    #region System properties
    public PlantModel	model
	{
		get
		{
			if (_model == null)
			{
				_model = new PlantModel();	
			}
			
			return _model;
		}
		set { _model = value; }
	}

	public FruitFamilyTypes	fruitFamily
	{
		get { return _fruitFamily; }
	}

	public ActionController actionController
	{
		get { return _actionController; }	
	}

	public int	maxRipe
	{
		get { return _maxRipe; }
	}

	public int ripeCounter
	{
		get
		{
			return _ripeCounter;
		}
		set
		{
			_ripeCounter = value;
			// Values above the maximum are clamped: with maxRipe 1, setting 3 stores 1. Lower
			// values, negatives included, are stored as given.
			if (_ripeCounter > _maxRipe)
			{
				_ripeCounter = _maxRipe;
			}
		}
	}
	#endregion

	/// <summary>
	/// Deactivates only the current state and leaves the state index unchanged.
	/// </summary>
	public void	Destroy()
	{
		model.stateManager.Deactivate(true);
	}
	
	protected override void		_Awake()
	{
		base._Awake();

		// Must happen before any state runs, since states reach the plant through the manager.
		model.stateManager.plant	= this;
		_actionController			= GetComponent<ActionController>();

		GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.AddPlant(this, 1);
	}



    protected override void Update()
    {
        base.Update();

        if (DEVExp == false)
            return;
        

        BaseState state = model.stateManager.currentState;

        // A missing or inactive state gets no animation change.
        if (state != null && state.isActive)
        {
            if (isAllowedUpdate == false)
            {
                PauseAnimation();
            }
            else if (wasPaused)
            {
                UnpauseAnimation();
            }
            else if (_Timer(state.stateDescriptor.animationSettings.delayToSwitchAnimation + model.stateManager.delayToSwitchAnimation, model.timerCounter))
            {
                model.startTimer = -1f;
                PlayAnimation(state.runtimeData.animationName, false, -1f);
            }
            else
            {
                // Until then the previous stage's animation keeps playing; the first state has uid
                // 0, so the lookup at -1 returns null and nothing plays.
                BaseState animateState = model.stateManager[state.stateDescriptor.uid - 1];

                if (animateState != null)
                {
                    PlayAnimation(animateState.runtimeData.animationName, false, -1f);
                }

                model.timerCounter = GameService.instance.currentTime - model.startTimer;
            }
        }


    }

    /// <summary>
    /// Order matters: UpdateState may mark the state done, and AfterUpdate then moves on to the
    /// next state.
    /// </summary>
    protected override void	_Update()
	{
		model.stateManager.UpdateState();
		model.stateManager.AfterUpdate();
	}


	private bool	_Timer(float targetTime, float timeCounter)
	{
		if (timeCounter >= targetTime)
		{
			return true;
		}

		return false;
	}
	
	protected override void	_OnDestroy()
	{
		GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.statistic.RemovePlant(this, 1, true);

		// Equals(null) also catches Unity objects that are destroyed but still referenced.
		if (_actionController != null && _actionController.parentActionController != null && !_actionController.parentActionController.Equals(null))
		{
			PotActionController	potActionController	= _actionController.parentActionController as PotActionController;
			
			if (!potActionController.gameObject.Equals(null))
			{
				potActionController.Reset();	
			}
		}
		
		base._OnDestroy();
	}
	
	public override void	HandlersStageInit()
	{
		base.HandlersStageInit();
	}
	
	public override void	ComponentStageInit()
	{
		base.ComponentStageInit();
		
		// Without a fruit settings manager the family keeps its default value.
		if (GameService.instance.fruitSettingsManager != null)
		{
			_fruitFamily	= GameService.instance.fruitSettingsManager.GetFamily(fruit);
		}
	}

}
