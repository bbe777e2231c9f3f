/*
 * Drives a `tk2dAnimatedSprite` by clip name, together with optional compose animations keyed by
 * `ComposeAnimation.animationName`. `PlayAnimation(name)` prefixes the name, starts the matching
 * compose animation, then plays the sprite clip of that name and records its index. Stop, pause
 * and unpause each act on the sprite first and then on the current compose animation, whose flags
 * gate those transitions. A non-looping compose is marked played once its start time plus duration
 * has passed; this is checked when it is requested again. The last clip index is saved so a paused
 * sprite can be restored on load.
 */
using UnityEngine;
using System.Collections;
using Service;
using System.Collections.Generic;
using System;

public class TK2DAnimationController : AnimationController
{
    /// <summary>
    /// Memento key for `_lastAnimationIndex`.
    /// </summary>
    private const string INT32_LAST_ANIMATION_INDEX = "_lastAnimationIndex";

    public tk2dAnimatedSprite _sprite;
    public string _animationNamePrefix = string.Empty;

    public ComposeAnimation[] composeAnimations;

	/// <summary>
	/// Filled from `composeAnimations`; stays null when that array is empty, which turns
	/// `PlayComposeAnimation` into a no-op.
	/// </summary>
	private Dictionary<string, ComposeAnimation> _composeAnimations;
	private ComposeAnimation _currentComposeAnimation;

	private tk2dSpriteAnimation _animation;
    protected GlowingController _glowingController;

    protected StateManager _stateManager;

    /// <summary>
    /// Stays -1 until a clip is found; saved and restored with the scene.
    /// </summary>
    protected int _lastAnimationIndex = -1;
    protected string _lastAnimationName = string.Empty;

    public override bool HasAnimation(string name)
    {
        int index = -1;
        return HasAnimation(name, ref index);
    }

    public bool HasAnimation(string name, ref int index)
    {
        // -1 means not found, and it is also the result when no clip library is loaded.
        index = -1;
        if (_animation != null)
        {
            index = _animation.GetClipIdByName(name);
        }

        return index == -1 ? false : true;
    }

    public override void PlayAnimation()
    {
        base.PlayAnimation();

        _sprite.Play();
    }

    public override void PlayAnimation(int angle, bool loop, float speed)
    {
        int segment = angle / 45;
        int leftAngle = segment * 45;
        int rightAngle = leftAngle + 45;
        
        if (System.Math.Abs(angle - leftAngle) > System.Math.Abs(angle - rightAngle))
        {
            ++segment;
        }

        // Snaps like the base but wraps segment 8 to 0, so 350 requests "0" instead of "360";
        // angles from 0 to 360 map to one of eight names, "0" to "315".
        if (segment > 7)
            segment -= 8;

        PlayAnimation((segment * 45).ToString(), loop, speed);
    }

    public override float PlayAnimation(string name, bool loop, float speed)
    {
        // A null or empty name acts as a stop request for both the sprite and the compose
        // animation.
        if (String.IsNullOrEmpty(name))
        {
            StopAnimation();
            StopComposeAnimation();
            return -1;
        }

		name = _animationNamePrefix + name;

        // The compose animation starts before the sprite lookup, so it plays even when the sprite
        // has no clip of that name.
        PlayComposeAnimation(name);

        int index = -1;
        if (HasAnimation(name, ref index) == false)
        {
            return -1;
        }

        if(_animation == null)
            return -1;

        _lastAnimationIndex = index;

        // Requesting the clip that is already playing does not restart it, though
        // `_lastAnimationIndex` has already been updated.
        if (_lastAnimationName.Equals(name) && _sprite.isPlaying())
        {
            return -1;
        }
        
        if(_sprite.isPlaying())
        {
            _sprite.Resume();
            _sprite.Stop();
        }

		_lastAnimationName = name;

        // `speed` becomes the clip's fps on the clip in the sprite's library, so it remains for
        // later plays of that clip; -1 leaves fps unchanged.
        if (speed != -1)
        {
            _sprite.anim.clips[index].fps = speed;
        }
        _sprite.Play(index);

        // The base call sets `_isPlaying`, clears `_wasPaused` and calls the empty
        // `_PlayAnimationByIndex`, then returns -1.
        return base.PlayAnimation(name, loop, speed);
    }

	public void PlayComposeAnimation(string name)
	{
		if (_composeAnimations == null)
		{
			return;
		}

		ComposeAnimation animation = null;
		// A name without a compose entry stops whichever compose animation is current.
		if(_composeAnimations.TryGetValue(name, out animation) == false)
		{
			StopComposeAnimation();
			return;
		}

		// A running one-shot is tested for expiry first; if its time is up it becomes played and
		// the played check below returns.
		if(animation.loop == false && animation.isPlaying == true)
		{
			_CheckAnimationDuration(animation);
		}

		if(animation == this._currentComposeAnimation && animation.isPlaying == true)
		{
			return;
		}

		// `played` stays true until `StopComposeAnimation` clears it, so a finished one-shot is
		// not replayed by repeated requests for the same name.
		if (animation.played == true)
			return;

		if (_currentComposeAnimation != null && _currentComposeAnimation != animation)
		{
			StopComposeAnimation();
		}

		_currentComposeAnimation = animation;

		foreach(ParticleSystem system in _currentComposeAnimation.particleSystems)
		{
			system.Play();
		}
		foreach(Animation anims in _currentComposeAnimation.animations)
		{
			anims.Play();
		}

		if (_currentComposeAnimation.animationByName != null)
		{
            AnimationClip clip = _currentComposeAnimation.animationByName.GetClip(name);
            if (clip != null)
            {
                _currentComposeAnimation.animationByName.clip = clip;
                float duration = 0;
                if (_currentComposeAnimation.animationByNameDuration != -1)
                {
                    // The speed fits the clip to the duration: a 2 s clip with duration 4 plays at
                    // 0.5; duration 0 uses 1000 so it ends almost at once.
                    float speed = 1000;
                    duration = _currentComposeAnimation.animationByNameDuration;
                    if (duration != 0)
                    {
                        speed = clip.length / duration;
                    }
                    _currentComposeAnimation.animationByName[name].speed = speed;
                }
                else if (_stateManager != null)
                {
                    TimeState timeState = null;
                    // Without a fixed duration, the duration comes from the current `TimeState`,
                    // or the child `TimeState` of a `ComposeState`. Any other state leaves speed
                    // untouched and `durtionTime` 0, so a non-looping compose counts as finished
                    // at its next check.
                    if (_stateManager.currentState.stateType == StateTypes.ComposeState)
                    {
                        ComposeState cs = _stateManager.currentState as ComposeState;
                        timeState = cs.childTimeState;
                    }
                    else if (_stateManager.currentState.stateType == StateTypes.TimeState)
                    {
                        timeState = _stateManager.currentState as TimeState;
                    }

                    if (timeState != null)
                    {
                        float speed = 1000;
                        duration = timeState.durationTime;
                        if (duration != 0)
                        {
                            speed = clip.length / duration;
                        }
                        _currentComposeAnimation.animationByName[name].speed = speed;
                    }
                }
                // Start time and duration feed the expiry test in `_CheckAnimationDuration`.
                _currentComposeAnimation.startedTime = GameService.instance.currentTime;
                _currentComposeAnimation.durtionTime = duration;
            }

			// `Play(name)` runs whether or not `GetClip` found a clip; speed and timing are set
			// only when it did.
			_currentComposeAnimation.animationByName.Play(name);	
		}

		_currentComposeAnimation.isPlaying = true;
        _currentComposeAnimation.isStoped = false;
		_currentComposeAnimation.isPaused = false;
	}

    public override void StopAnimation()
    {
        // The sprite stop and the base flag reset happen only while the sprite reports playing;
        // the compose animation is stopped in every case.
        if(_sprite != null && _sprite.isPlaying())
        {
            _sprite.Stop();
            base.StopAnimation();
        }

        StopComposeAnimation();
    }

	public void StopComposeAnimation()
	{
        if (_currentComposeAnimation == null)
            return;

		// Nothing to do unless the compose animation is running or paused.
		if (_currentComposeAnimation.isPlaying == false && _currentComposeAnimation.isPaused == false)
            return;

		foreach(ParticleSystem system in _currentComposeAnimation.particleSystems)
		{
			system.Stop();
		}
        foreach (Animation anims in _currentComposeAnimation.animations)
        {
			// The Animations are rewound now and stopped two frames later by
			// `_StopComposeAnimation`; the coroutine receives the array, so it still works after
			// `_currentComposeAnimation` is cleared below.
			anims.Rewind ();
        }

		if (_currentComposeAnimation.animationByName != null)
		{
			_currentComposeAnimation.animationByName.Rewind();
			_currentComposeAnimation.animationByName.Stop();
		}
		StartCoroutine("_StopComposeAnimation", _currentComposeAnimation.animations);	
		_currentComposeAnimation.played = false;
		
		_currentComposeAnimation.isPlaying = false;
		_currentComposeAnimation.isPaused = false;
        _currentComposeAnimation.isStoped = true;
        _currentComposeAnimation = null;
	}

    public override void PauseAnimation()
    {
        if (_sprite != null && _sprite.isPlaying())
        {
            _sprite.Pause();
            base.PauseAnimation();
        }

        PauseComposeAnimation();
    }

	public void PauseComposeAnimation()
	{
		if (_currentComposeAnimation == null)
			return;

		if (_currentComposeAnimation.isPlaying == false)
			return;

		foreach(ParticleSystem system in _currentComposeAnimation.particleSystems)
		{
			system.Pause();
		}
		foreach(Animation anims in _currentComposeAnimation.animations)
		{
			// Unity's `Animation.Stop` also rewinds, so after unpause these Animations start over,
			// while particle systems are only paused.
			anims.Stop();
		}

		if(_currentComposeAnimation.animationByName != null)
		{
			_currentComposeAnimation.animationByName.Stop();
		}
		
		_currentComposeAnimation.isPlaying = false;
		_currentComposeAnimation.isPaused = true;
        _currentComposeAnimation.isStoped = false;
	}

    public override void UnpauseAnimation()
    {
        // Unlike pause, resume runs whenever a sprite exists; the base `UnpauseAnimation` changes
        // nothing unless `_wasPaused` is set.
        if (_sprite != null)
        {
            _sprite.Resume();
            base.UnpauseAnimation();
        }

        UnpauseComposeAnimation();
    }

    public void UnpauseComposeAnimation()
    {
		if (_currentComposeAnimation == null)
			return;
		
		if (_currentComposeAnimation.isPaused == false)
			return;

		foreach(ParticleSystem system in _currentComposeAnimation.particleSystems)
		{
			system.Simulate(system.time);
			system.Play();
		}
		foreach(Animation anims in _currentComposeAnimation.animations)
		{
			anims.Play();
		}
		
		// A one-shot already marked played is not restarted on unpause.
		if(_currentComposeAnimation.animationByName != null && _currentComposeAnimation.played == false)
		{
			_currentComposeAnimation.animationByName.Play();
		}
		
		_currentComposeAnimation.isPlaying = true;
		_currentComposeAnimation.isPaused = false;
        _currentComposeAnimation.isStoped = false;
    }
    
    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);
        _lastAnimationIndex = mementoComponent.GetFieldValue<Int32>(TK2DAnimationController.INT32_LAST_ANIMATION_INDEX);
        // A controller saved while paused replays the saved clip index and pauses it at once; one
        // saved while playing is not restarted here.
        if (wasPaused)
        {
            _sprite.Play(_lastAnimationIndex);
            PauseAnimation();
        }
    }

	protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(TK2DAnimationController.INT32_LAST_ANIMATION_INDEX, _lastAnimationIndex);
    }


    private IEnumerator _StopComposeAnimation(Animation[] anims)
    {
        // Waits two frames before stopping the given Animations.
        yield return null;
        yield return null;

        foreach (Animation anim in anims)
        {
            anim.Stop();
        }
    }

	private void _CheckAnimationDuration(ComposeAnimation compose)
	{
		if(compose.loop == true)
			return;
		
		// Not expired while start plus duration is still ahead of `GameService.currentTime`;
		// started at 10 with duration 3, it expires once current time reaches 13.
		if(compose.durtionTime + compose.startedTime > GameService.instance.currentTime)
			return;
		compose.played = true;
		foreach(ParticleSystem system in compose.particleSystems)
		{
			system.Stop();
		}
		foreach(Animation anims in compose.animations)
		{
			anims.Rewind();
		}
		
		if(compose.animationByName != null)
		{
			compose.animationByName.Rewind();

            // `animationByName` is stopped through its GameObject's Animation component.
            StartCoroutine("_StopComposeAnimation", new Animation[] { compose.animationByName.animation });
		}

		StartCoroutine("_StopComposeAnimation", compose.animations);	//Dont have time for correct trinkets clear...
	}

    protected override void _Awake()
    {
        base._Awake();
        _glowingController = GetComponentInChildren<GlowingController>();

        // Falls back to the first `tk2dAnimatedSprite` among the children, and the clip library is
        // then taken from it.
        if(_sprite == null)
        {
            _sprite = gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
        }

        if (_sprite != null)
        {
            _animation = _sprite.anim;
        }

        foreach (ComposeAnimation compose in composeAnimations)
        {
            if (_composeAnimations == null)
            {
                _composeAnimations = new Dictionary<string, ComposeAnimation>();
            }
            // Duplicate `animationName` values make `Dictionary.Add` throw.
            _composeAnimations.Add(compose.animationName, compose);
        }

        _stateManager = GetComponent<StateManager>();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        // The two init stages split the `_Awake` work: component references here, and the clip
        // library and compose dictionary, which depend on the sprite, in `ComponentStageInit`.
        _glowingController = GetComponentInChildren<GlowingController>();

        if (_sprite == null)
        {
            _sprite = gameObject.GetComponentInChildren<tk2dAnimatedSprite>();
        }

        _stateManager = GetComponent<StateManager>();
    }

    public override void ComponentStageInit()
    {
        base.ComponentStageInit();

        if (_sprite != null)
        {
            _animation = _sprite.anim;
        }

        foreach (ComposeAnimation compose in composeAnimations)
        {
            if (_composeAnimations == null)
            {
                _composeAnimations = new Dictionary<string, ComposeAnimation>();
            }
            _composeAnimations.Add(compose.animationName, compose);
        }
    }
}
