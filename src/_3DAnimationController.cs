/*
 * Drives the legacy Animation component of targetObject for the base AnimationController. It
 * remembers the current and previous clip states by name, crossfades to clips by name with speeds
 * chosen from a duration code, and pauses by setting the state's speed to zero while saving the
 * old speed for resuming. Each Update that is allowed and not stopped calls PlayAnimation(), which
 * resumes a pause and restarts the component if it is not playing.
 */
using UnityEngine;

public class _3DAnimationController : AnimationController
{
	public GameObject targetObject;
	
	private string _currentAnimation;
	private string _previousAnimation;
	private AnimationState _previousState;
	private AnimationState _currentState;
	
	protected bool _isStopped;
	
	private int _lastAnimationIndex = -1;
	
	/// <summary>
	/// Speed saved by PauseAnimation and restored on resume; it stays -1 until the first pause.
	/// </summary>
	private float _pauseSpeed = -1f;
	
	public _3DAnimationController()
	{
	}
	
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
			// Resolved lazily, from _currentAnimation if it is set, otherwise from the component's
			// default clip, whose name then becomes _currentAnimation.
			if (_currentState == null && targetObject.animation != null)
			{
				if (string.IsNullOrEmpty(_currentAnimation))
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
			// A new state pushes the old one into previousState, so one step of history is kept.
			if (_currentState == value)
			{
				return;
			}
			if (_currentState != null)
			{
				previousState = _currentState;
			}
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
			if (_previousState == null && targetObject.animation != null && !string.IsNullOrEmpty(_previousAnimation))
			{
				_previousState = targetObject.animation[_previousAnimation];
			}
			return _previousState;
		}
		set
		{
			if (_previousState == value)
			{
				return;
			}
			_previousState = value;
			if (_previousState != null)
			{
				_previousAnimation = _previousState.name;
			}
		}
	}
	
	public override bool HasAnimation(string name)
	{
		int tmp = -1;
		// Only a name that parses as an integer, such as "3", counts as available; clip names do
		// not.
		return int.TryParse(name, out tmp);
	}
	
	public override void PlayAnimation()
	{
		// A paused animation resumes at its saved speed; otherwise only the stopped flag is
		// cleared.
		if (_wasPaused)
		{
			UnpauseAnimation();
		}
		else
		{
			_isStopped = false;
		}
		base.PlayAnimation();
		
		if (!targetObject.animation.isPlaying)
		{
			targetObject.animation.Play();
		}
		// A state left at speed 0 gets the saved pause speed back.
		if (currentState.speed == 0f)
		{
			currentState.speed = _pauseSpeed;
		}
	}
	
	public override float PlayAnimation(string name, string previousName, bool loop, float speed, float duration, int repeat = 2, bool forcePlay = false)
	{
		AnimationState state = targetObject.animation[name];
		// Asking for the clip already playing returns its length without restarting it, unless
		// forcePlay is set.
		if (state != null && currentState == state && !forcePlay)
		{
			return currentState.length;
		}
		float result = -1f;
		if (state == null)
		{
			return result;
		}
		if (name == "Crow_Fly_Loop")
		{
			speed = state.speed;
		}
		else if (duration > 0f)
		{
			// The speed is chosen so that repeat passes fit into duration: a 2 s clip with
			// duration 4 and repeat 2 gets speed 2/4*2 = 1. A duration of -1 uses repeat as the
			// speed, -2 uses the given speed, -3 keeps the clip's own speed, and any other value
			// leaves the speed unchanged.
			speed = state.speed = state.length / duration * repeat;
		}
		else if (duration == -1f)
		{
			state.speed = repeat;
		}
		else if (duration == -2f)
		{
			state.speed = speed;
		}
		else if (duration == -3f)
		{
			state.speed = targetObject.animation[name].speed;
		}
		// A looping clip takes the speed variable, which overrides the -1 and -3 codes; after the
		// duration and crow branches, that variable already holds the computed speed.
		if (loop)
		{
			state.speed = speed;
			state.wrapMode = WrapMode.Loop;
		}
		else
		{
			// A non-looping clip holds its last frame when it ends.
			state.wrapMode = WrapMode.ClampForever;
		}
		state.layer = 1;
		if (currentState != null)
		{
			// The outgoing state also holds its last frame while it fades out on the same layer.
			currentState.wrapMode = WrapMode.ClampForever;
			currentState.layer = 1;
		}
		currentState = state;
		// Crossfades over 0.1 s using _currentAnimation, which the currentState setter just
		// updated.
		targetObject.animation.CrossFade(_currentAnimation, 0.1f);
		base.PlayAnimation();
		_isStopped = false;
		return currentState.length;
	}
	
	public override float PlayAnimation(string name, string previousName, bool loop, float duration, int repeat = 2)
	{
		return PlayAnimation(name, previousName, loop, 1f, duration, repeat, false);
	}
	
	public override float PlayAnimation(string name, bool loop, float speed)
	{
		// Duration code -2 applies the given speed directly.
		return PlayAnimation(name, _currentAnimation, loop, speed, -2f, 2, false);
	}
	
	public override void PlayAnimation(int angle, bool loop, float speed)
	{
		// Angle, loop and speed are ignored; this only replays the current clip.
		_PlayAnimationByIndex(0);
	}
	
	public override void StopAnimation()
	{
		// Rewinds to the start and freezes; _isStopped then keeps Update from playing it again.
		currentState.time = 0f;
		PauseAnimation();
		_wasPaused = false;
		_isPlaying = false;
		_isStopped = true;
	}
	
	public override void PauseAnimation()
	{
		// Acts only while playing and not stopped, so a second pause cannot overwrite the saved
		// speed with 0.
		if (_isPlaying && !_isStopped)
		{
			_wasPaused = true;
			_isPlaying = false;
			_pauseSpeed = currentState.speed;
			currentState.speed = 0f;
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
		// Replays the current clip as a loop, at its current speed, or at the saved speed while
		// paused.
		PlayAnimation(currentAnimation, true, (!_wasPaused) ? currentState.speed : _pauseSpeed);
	}
	
	protected override void Update()
	{
		base.Update();
		if (isAllowedUpdate && !_isStopped)
		{
			PlayAnimation();
		}
	}
}
