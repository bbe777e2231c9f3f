/*
 * Counts game time from a start moment toward an end value and tells subclasses and listeners when
 * it starts and finishes. StartTimer records the moment and range, then runs the subclass hooks
 * and the start event. Each _Update sets timeCounter from the game service's current time; the
 * setter clamps it and redraws through UpdateView, throttled by updateTimeIntervalInSeconds.
 * Reaching endValue stops the timer and fires the finish event once.
 */
using UnityEngine;

public class TimeController : BaseBehaviour 
{
	public delegate void TimeHandler(TimeController timeConteroller);	
	
	private event TimeHandler _onStart, _onFinish;
	
	/// <summary>
	/// -1 means redraw on every change of timeCounter; any other value is the least gap, in timer
	/// units, between redraws.
	/// </summary>
	public float updateTimeIntervalInSeconds = -1;
	
	float _startTimer, _endTimer;
	float _startValue, _endValue, _timeCounter;
	
	bool _started;
	bool _inited;	
	
	float _updateTimeIntervalCounter;
	float _updateStartTime;
	
	public TimeHandler onStart
	{
		get
		{
			return _onStart;
		}
		set
		{
			_onStart = value;	
		}
	}

	public TimeHandler onFinish
	{
		get
		{
			return _onFinish;
		}
		set
		{
			_onFinish = value;	
		}
	}
	
	public bool started
	{
		get
		{
			return _started;	
		}	
	}
	
	public float startValue
	{
		get
		{
			return _startValue;
		}
	}
	
	public float endValue
	{
		get
		{
			return _endValue;
		}
	}
	
	public float timeCounter
	{
		get
		{
			return _timeCounter;
		}
		protected set
		{
			if(_timeCounter != value)
			{
				_timeCounter = value;
				
				// Clamped so that views never see more than endValue elapsed.
				if(_timeCounter >= _endValue)
				{
					_timeCounter = _endValue;
				}
				
				if(_UpdateInterval())
				{
					UpdateView();
				}
			}
		}
	}
	
	public void StartTimer(float startTimer, float startValue, float endValue)
	{
		// An empty or reversed range is ignored, and the timer does not start.
		if(endValue <= startValue)
		{
			return;	
		}
		
		_CustomInitTimer();
		
		_startTimer = startTimer;
		_startValue = startValue;		
		_endTimer = _startTimer + endValue;	
		_endValue = endValue;		
		
		_updateStartTime = 0;
		
		// Set to startValue for the first redraw; the next _Update replaces it with the time
		// elapsed since startTimer.
		_updateTimeIntervalCounter = timeCounter = startValue;
		
		_started = true;
		
		InitView(true);
		
		_FireEvent(_onStart);
		
		_CustomAfterStartEvent();
	}
	
	public void StartTimer(float startValue, float endValue)
	{
		StartTimer(Service.GameService.instance.currentTime, startValue, endValue);	
	}
	
	public void StopTimer() 
	{
		_started = false;
		
		InitView(false);
	}
	
	public virtual void UpdateView() {}
	
	public void InitView(bool inited)
	{
		_inited = inited;
		
		_CustomInitView(_inited);	
	}
		
	protected virtual void _CustomInitTimer() { }
	protected virtual void _CustomInitView(bool inited) { }
	
	protected bool _UpdateInterval()
	{
		if(updateTimeIntervalInSeconds == -1)
		{
			return true;	
		}
		
		// Example: with an interval of 1 and the last redraw at 3.2, a counter of 3.9 skips the
		// redraw, while 4.3 redraws and moves the start to 4.3.
		_updateTimeIntervalCounter = _timeCounter - _updateStartTime;
		
		if(_updateTimeIntervalCounter < updateTimeIntervalInSeconds)
		{
			return false;	
		}
		
		_updateTimeIntervalCounter -= updateTimeIntervalInSeconds;
		_updateStartTime = _timeCounter;
		
		return true;
	}
	
	protected override void _Start()
	{
		base._Start();
		
		InitView(false);
	}
	
	protected override void _Update ()
	{
		base._Update ();
		
		if(!_started)
		{
			// After a stop, the view is reset once and later frames return early.
			if(_inited)
			{
				InitView(false);
			}	
			
			return;
		}
		
		timeCounter = Service.GameService.instance.currentTime - _startTimer;
		
		// timeCounter is already clamped, so this test passes exactly when elapsed time reaches
		// endValue.
		if(timeCounter >= _endValue)
		{
			_started = false;
			// Redrawn here so the final value shows even when the interval throttle skipped the
			// last change.
			UpdateView();
			
			_FireEvent(_onFinish);
			
			_CustomAfterFinishEvent();
			
			return;
		}
	}	
	
	void _FireEvent(TimeHandler handler)
	{
		if(handler != null)
		{
			handler(this);		
		}
	}
	
	protected virtual void _CustomAfterStartEvent() 
	{
	}
	protected virtual void _CustomAfterFinishEvent() 
	{
	}
}
