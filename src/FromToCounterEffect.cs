/*
 * Animates a UILabel counting from one value to another over a duration derived from the size of
 * the change. StartCounter records the range and launches a coroutine. The coroutine moves the
 * current value each frame at a rate fixed on its first frame and writes it to the label, either
 * as a rounded number or, with convertToTime2, as a time string. The coroutine ends by calling
 * Stop, which writes the exact target. A running count can be extended toward a further target in
 * the same direction, and pauses nest through a counter.
 */
using System.Collections;
using UnityEngine;
using Service;

public class FromToCounterEffect : MonoBehaviour
{
  public UILabel labelTarget;
  
  public float step = 1;
  public float minAbsDiff = 50;
  public float maxAbsDiff = 1000;
  public float minDurationInSeconds = 0.2f;
  public float maxDurationInSeconds = 1f;
  private float _stepsInSecond = 100;
  
  [HideInInspector]
  public bool _started;
  public bool started
  {
    get
    {
      return _started;
    }
    private set
    {
      _started = value;
    }
  }
  
  [HideInInspector]
  public bool _paused;
  [HideInInspector]
  public int _pausedCounter;
  public bool paused
  {
    get
    {
      return _paused;
    }
    // Pauses nest. Each pause adds one and each unpause removes one without going below zero. The
    // counter only becomes unpaused when the count reaches zero.
    private set
    {
      if ( !value ) {  // Unpause
        _pausedCounter--;
        if ( _pausedCounter < 0 )
          _pausedCounter = 0;
        
        if ( _pausedCounter == 0 )
          _paused = false;
      }
      else { // Pause
        _paused = true;
        _pausedCounter++;
      }
    }
  }
  
  private float _startFromValue, _fromValue, _toValue;
  private bool _increase;
  
  public bool convertToTime2
  {
    get; set;
  }
  
  public bool StartStopStartCounter(float fromValue, float toValue)
  {
    return StartStopStartCounter(fromValue, toValue, step, _Duration(fromValue, toValue));
  }
  
  public bool StartStopStartCounter(float fromValue, float toValue, float step, float duration)
  {
    // If a count is running and cannot be extended, it is finished at its old target, and a new
    // count starts from fromValue.
    if (!StartCounter(fromValue, toValue, step, duration) ) {
      Stop();
      return StartCounter(fromValue, toValue, step, duration);
    }
    return true;
  }
  
  public bool StartCounter(float fromValue, float toValue)
  {
    return StartCounter(fromValue, toValue, step, _Duration(fromValue, toValue));
  }
  
  public bool StartCounter(float fromValue, float toValue, float step, float duration)
  {
    if (labelTarget == null) {
      return false;
    }
    if (started) {
      // A running count only accepts a target further along its current direction. The rate is
      // scaled so the remaining distance takes the same time. Example: at 40 heading for 100, a
      // new target of 160 doubles the rate, since 120 / 60 is 2.
      if ( (fromValue < toValue && toValue > _toValue && _increase) 
        || (fromValue > toValue && toValue < _toValue && !_increase) ) {
        _stepsInSecond *= (toValue-_fromValue)/(_toValue-_fromValue);
        _toValue = toValue;
        return true;
      }
      return false;
    }
    
    _startFromValue = fromValue;
    _fromValue = fromValue;
    _toValue = toValue;
    
    if (_fromValue < _toValue) {
      _increase = true;
      StartCoroutine( _StartCounterIncrease( step, duration ) );
    }
    else if (_fromValue > _toValue) {
      _increase = false;
      StartCoroutine( _StartCounterDecrease( step, duration ) );
    }
    else {
      // Equal values start nothing and report false.
      return false;
    }

    started = true;
    
    return true;
  }
  
  public bool Pause()
  {
    if (!started)
      return false;
    paused = true;
    return true;
  }
  
  public bool Resume()
  {
    if (!started)
      return false;
    if (!paused)
      return false;
    paused = false;
    return true;
  }
  
  public virtual bool Stop()
  {
    if (!started)
      return false;

    // Stopping the coroutine here makes the label jump to the final value when Stop is called
    // early.
    StopAllCoroutines();

    _Reset();
    
    if (!convertToTime2) {
      labelTarget.text = Mathf.RoundToInt(_toValue).ToString();
    } else {
      labelTarget.text = GuiManager.timeToString2(_toValue);
    }
    return true;
  }

  private float _Duration( float fromValue, float toValue)
  {
    float diff = Mathf.Abs( toValue - fromValue );
    float duration = 0;
    // A change up to minAbsDiff takes the minimum time, and a change of maxAbsDiff or more takes
    // the maximum. In between, with the defaults, a change of 500 gives 0.2 + 500 / 950 * 0.8,
    // about 0.62 seconds.
    if ( diff >= maxAbsDiff )
      duration = maxDurationInSeconds;
    else if ( diff <= minAbsDiff )
      duration = minDurationInSeconds;
    else
      duration = minDurationInSeconds + diff / (maxAbsDiff - minAbsDiff) * ( maxDurationInSeconds - minDurationInSeconds );
    
    return duration;
  }

  private void _Reset()
  {
    _started = false;
    _paused = false;
    _pausedCounter = 0;
  }

  IEnumerator _StartCounterIncrease(float step, float time)
  {
    // The rate is computed only after one frame has passed, so a target extended before then is
    // simply included in it.
    yield return null;

    // The rate is in steps per second, so step * rate * deltaTime covers the whole range in time
    // seconds. For example, counting from 0 to 100 with step 1 over 0.5 s gives 200 steps per
    // second.
    _stepsInSecond = ( (_toValue-_fromValue) / step ) / time;

    while (_toValue > _fromValue) {
      
      if (!paused)
        _fromValue += step * _stepsInSecond * Time.deltaTime;
      
      // The clamp makes the last frame land exactly on the target, which ends the loop.
      if (_fromValue > _toValue)
        _fromValue = _toValue;

      if (!convertToTime2) {
        labelTarget.text = Mathf.RoundToInt(_fromValue).ToString();
      } else {
        labelTarget.text = GuiManager.timeToString2(_fromValue);
      }
      
      // This hook runs after every label write, and subclasses use it to decorate the text.
      AddToLabel( labelTarget );

      yield return null;
    }
    Stop();
  }

  IEnumerator _StartCounterDecrease(float step, float time)
  {
    yield return null;

    _stepsInSecond = ( (_fromValue-_toValue) / step ) / time;

    // Mirrors the increasing loop, using subtraction and a lower clamp.
    while (_toValue < _fromValue) {
      
      if (!paused)
        _fromValue -= step * _stepsInSecond * Time.deltaTime;
      
      if (_fromValue < _toValue)
        _fromValue = _toValue;

      if (!convertToTime2) {
        labelTarget.text = Mathf.RoundToInt(_fromValue).ToString();
      } else {
        labelTarget.text = GuiManager.timeToString2(_fromValue);
      }
      
      AddToLabel( labelTarget );

      yield return null;
    }
    Stop();
  }
  
  protected virtual void AddToLabel( UILabel l )
  {
  }
}
