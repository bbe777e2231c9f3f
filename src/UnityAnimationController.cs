/*
 * Plays clips on `targetObject`'s Animation component by state name and tracks the current and
 * previous `AnimationState`, resolving them lazily from stored names. It pauses by setting the
 * current state's speed to zero. The string overloads all reach the seven-argument
 * `PlayAnimation`, which sets speed from duration and repeat, sets wrap mode and layer, restarts
 * the state at time 0 and returns its length. Stop and pause both zero the speed, but `_isStopped`
 * marks a stop. `Update` resumes a paused clip only when it was not stopped and updates are
 * allowed.
 */
using UnityEngine;

public class UnityAnimationController : AnimationController
{
	public GameObject targetObject;

    private string _currentAnimation;
    private string _previousAnimation;
    private AnimationState _previousState;
	private AnimationState _currentState;
    private bool _isStopped = false;
    private int _lastAnimationIndex = -1;

    private float _pauseSpeed = -1;

	public string currentAnimation
	{
        get
        {
            return _currentAnimation;
        }

        set
        {
            _currentAnimation = value;
        }
	}

	public AnimationState currentState
	{
		get
		{
			// Lookup happens only while `_currentState` is null; with no stored name the
			// component's default clip becomes current.
			if(_currentState == null && targetObject.animation != null)
            {
                if(string.IsNullOrEmpty(_currentAnimation))
                {
                    if (targetObject.animation.clip != null)
                    {
                        _currentState = targetObject.animation[targetObject.animation.clip.name];
                        _currentAnimation = _currentState.name;
                    }
                }
                else
                {
				_currentState = targetObject.animation[_currentAnimation];
                }
			}

			return _currentState;
		}

		set
		{
			if(_currentState == value)
				return;

			// Replacing the current state moves the old one into `previousState`.
			if(_currentState != null)
				previousState = _currentState;

			_currentState = value;

            if (_currentState != null)
            {
                _currentAnimation = _currentState.name;
            }
		}
	}

	public AnimationState previousState
	{
		get
		{
			if(_previousState == null && targetObject.animation != null && string.IsNullOrEmpty(_previousAnimation) == false)
            {
				_previousState = targetObject.animation[_previousAnimation];
            }

			return _previousState;
		}

		set
		{
			if(_previousState == value)
				return;

			_previousState = value;

            if (_previousState != null)
            {
                _previousAnimation = _previousState.name;
            }
		}
	}

    public override bool HasAnimation(string name)
    {
        int index = -1;
        // Any name that parses as an integer counts as present; clip names are not checked.
        return int.TryParse(name, out index);
    }

    public override void PlayAnimation()
    {
        // A paused clip gets its speed back; otherwise only the stopped flag is cleared.
        if (_wasPaused)
        {
            UnpauseAnimation();
        }
        else
        {
            _isStopped = false;
        }

        base.PlayAnimation();
        if (targetObject.animation.isPlaying == false)
        {
            targetObject.animation.Play();
        }
    }

    public override float PlayAnimation(string name, string previousName, bool loop, float speed, float duration, int repeat = 2, bool forcePlay = false)
    {
        AnimationState next = targetObject.animation[name];

        // Requesting the current state again returns its length without restarting unless
        // `forcePlay` is set.
        if (next != null && this.currentState == next && forcePlay == false)
        {
            return currentState.length;
        }

        float length = -1;

        if(next == null)
        {
            return length;
        }

        if(duration > 0)
        {
            // Positive duration fits repeat plays into it: a 2 s clip with duration 4 and repeat 2
            // gets speed 1; -1 uses repeat as speed; other values, such as -2 from the
            // three-argument overload, keep the existing speed.
            next.speed = next.length / duration * repeat;
        }
        else if (duration == -1)
        {
            next.speed = repeat;
        }

        if(loop)
        {
            // Looping overrides the duration-based speed with `speed` directly.
            next.speed = speed;
            next.wrapMode = WrapMode.Loop;
        }
        next.layer = 1;
        
        if(currentState != null)
        {
            // The outgoing state is clamped so it holds its last frame.
            currentState.wrapMode = WrapMode.ClampForever;
            currentState.layer = 1;
        }
        

        this.currentState = next;
        // Time 0 restarts the new state from its first frame.
        currentState.time = 0;
        targetObject.animation.Play(_currentAnimation);

        base.PlayAnimation();
        _isStopped = false;
        return currentState.length;
    }

    public override float PlayAnimation(string name, string previousName,  bool loop,  float duration, int repeat = 2)
    {
        return PlayAnimation(name, previousName, loop, 1, duration, repeat, false);
    }

    public override float PlayAnimation(string name, bool loop, float speed)
    {
        return PlayAnimation(name, _currentAnimation, loop, speed, -2f, 2, false);
    }

    public override void PlayAnimation(int angle, bool loop, float speed)
    {
        // The angle is ignored.
        _PlayAnimationByIndex(0);
    }

    public override void StopAnimation()
    {
        // A stop is a pause plus the stopped flag: the speed is zeroed rather than the clip
        // stopped, and `_wasPaused` stays true.
        PauseAnimation();
        _isStopped = true;
    }

    public override void PauseAnimation()
    {
        if (_isPlaying && _isStopped == false)
        {
            _wasPaused = true;
            _isPlaying = false;

            // Saved for `UnpauseAnimation` and `_PlayAnimationByIndex` to restore.
            _pauseSpeed = currentState.speed;
            currentState.speed = 0;
        }
    }

    public override void UnpauseAnimation()
    {
        if (_wasPaused)
        {
            _wasPaused = false;
            _isPlaying = true;
            _isStopped = false;

            currentState.speed = _pauseSpeed;
        }
    }

    protected override void _PlayAnimationByIndex(int index)
    {
        // The index is ignored; since the name is the current state and `forcePlay` is false, the
        // seven-argument overload returns its length without changing playback.
        PlayAnimation(currentAnimation, true, _wasPaused ? _pauseSpeed : currentState.speed);
    }

    protected override void Update()
    {
        base.Update();

        // A clip paused by the base `Update` while updates were blocked is resumed through
        // `PlayAnimation` once they are allowed again, unless it was stopped.
        if (isAllowedUpdate && _isStopped == false && this._wasPaused == true)
        {
            PlayAnimation();
        }
    }
}
