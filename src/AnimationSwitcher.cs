/*
 * Picks the `AnimationDescriptor` that applies to an action and makes itself findable by other
 * components. `Switch` scans `animationDescriptors` in order and keeps the first one that matches
 * on both action and lot. It stores that one as current, copies the requested duration onto it,
 * and shows the seed renderers only while a seed tool is being used. The instance is published to
 * `PlayerService` and to `sharedData` at awake, start, shared-data resolve and the init stages.
 * Seed visibility is cached in `_showSeeds` so renderers are only touched when it changes.
 */
using UnityEngine;
using Service;

public class AnimationSwitcher : BaseBehaviour, IServiceStageInit
{
	public Transform basketParent;
    public Transform canParent;
    public Transform seedParent;

    public Transform seedTreeParent;
    public Transform[] seeds;

    [HideInInspector]
	public Tool targetTool;
	public string baseWalkAnimation;

	[HideInInspector]
	public AnimationDescriptor[] animationDescriptors;
	private AnimationDescriptor _currentAnimationDescriptor;

	public AnimationDescriptor current
	{
        get
        {
            return _currentAnimationDescriptor;
        }

        set
        {
            _currentAnimationDescriptor = value;
        }
	}

    public float baseWalkAnimationSpeed = 1;

    private bool _showSeeds = false; // crutch for render seeds

	public bool Switch (AvailableAction action, Lot lot)
	{
		AnimationDescriptor target = null;

		foreach (AnimationDescriptor descriptor in animationDescriptors)
		{
			if (descriptor.action.SoftEquals (action))
			{
				// A descriptor with `specifyTarget` false matches any lot, even null; otherwise
				// the lot must be non-null, have an equal group count and pass `LotEquals` with
				// false.
				if (descriptor.specifyTarget == false || (lot != null && lot.GroupCountEquals (descriptor.lot) && lot.LotEquals (descriptor.lot, false)))
				{
					target = descriptor;
					break;
				}
			}
		}
		
		if (target == null)
		{
			return false;
		}
		else
		{
			_currentAnimationDescriptor = target;
            // The duration is written onto the array entry itself, not a copy, so it stays on that
            // descriptor until the next `Switch` selects it.
            _currentAnimationDescriptor.action.duration = action.duration;
           
            if (_currentAnimationDescriptor.action.toolType == ToolTypes.Seed)
            {
                if (_currentAnimationDescriptor.action.actionType == ActionTypes.UseTool)
                {
                    ShowSeeds(true); //always show seeds when use it
                }
                else
                {
                    ShowSeeds(false); // hide seeds by default
                }
            }
            else
            {
                //quick fix, because, soon can be many objects to be switched
                ShowSeeds(false); // hide seeds when nothing to do
            }

			return true;
		}
	}

	protected override void OnResolveSharedData(SharedData sharedData)
	{
		base.OnResolveSharedData(sharedData);
		sharedData.animationSwitcher = this;
	}

    public void ShowSeeds(bool show) // call for show/hide seeds
    {
        // The cached flag makes repeated calls with the same value skip the loop over every seed;
        // anything that sets the renderers directly must keep `_showSeeds` in step.
        if (show != _showSeeds) //check flag for prevent to call methot every tick
        {
            _showSeeds = show;
            _ShowSeeds_Dirty(show);
        }
    }

	protected void _ShowSeeds_Dirty (bool show)
	{
        // this call really ugly, but i wont to find a better way to show seeds now
        foreach (Transform seed in seeds)
        {
            // Seeds without a renderer are skipped.
            if (seed.renderer != null)
            {
                seed.renderer.enabled = show;
            }
        }
    }

    #region services

    protected override void _Awake()
    {
        base._Awake();
        Service.PlayerService.instance.animationSwitcher = this;
    }

	protected override void _Start ()
	{
		base._Start ();
        if (sharedData != null)
        {
            sharedData.animationSwitcher = this;
        }
        // Renderers are forced to match the cached false so their starting state can't disagree
        // with `_showSeeds`.
        _showSeeds = false;
        _ShowSeeds_Dirty(_showSeeds);
	}

	#endregion

	#region Service Init

	protected override void _InitContext ()
	{
		base._InitContext ();
		ContextService.instance.AddStage (this);
	}

	public void ServiceStageInit ()
	{
		Service.PlayerService.instance.animationSwitcher = this;
	}

	public override void ComponentStageInit ()
	{
		base.ComponentStageInit ();
		
        if (sharedData != null)
        {
            sharedData.animationSwitcher = this;
        }
        _showSeeds = false;
        _ShowSeeds_Dirty(_showSeeds);
	}

	#endregion
}
