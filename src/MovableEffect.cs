/*
 * Effect that sends its pooled object's Movable toward the display position of a target profile,
 * timing the trip from the planar distance and the movable's speed. The duration is clamped to
 * descriptor limits, which switch to the compensation limits when compensation is set. Changing
 * the duration retunes the speed, which is restored on stop. PrepareToStart freezes the target
 * profile. Stopping aborts the movement, adds the attached MoneyChangeEffect's value to the
 * profile's shown value, and unfreezes the profile. A looping effect jumps back to its start and
 * moves again on each arrival.
 */
using UnityEngine;
using Service;

public class MovableEffect : Effect
{
  private Movable _movable;
  
  #region Compensation or Target
  
  private bool _compensation;
  public bool compensation
  {
    set
    {
      _compensation = value;
    }
    get
    {
      return _compensation;
    }
  }
  
  public Vector3 target
  {
    get
    {
      return _profileData.cachedTransform.position;
    }
  }
  
  public ProfileData _profileData;
  public ProfileData targetProfileData
  {
    set
    {
      _profileData = value;
    }
    get
    {
      return _profileData;
    }
  }
  #endregion
  
  #region MoneyChangeEffect
  MoneyChangeEffect _mce;
  public MoneyChangeEffect mce
  {
    get
    {
      if ( _mce == null )
        _mce = go.GetComponent<MoneyChangeEffect>();
      return _mce;
    }
    set
    {
      _mce = value;
    }
  }
  #endregion
  
  #region Effect
  override public GameObject go
  {
    get
    {
      return base.go;
    }
    set
    {
      base.go = value;
      _movable = _goEffect.GetComponent<Movable>();
    }
  }
  
  private float _duration = -1;
  override public float duration
  {
    get
    {
      // The value is computed once and cached, and -1 marks it as not yet computed. When the value
      // is clamped, the assignment goes through the setter, which also sets the movable's speed to
      // distance over the clamped time.
      if (_duration == -1)
      {
        _duration = distance / _movable.speed;
        if ( _duration < minDurationInSeconds )
          duration = minDurationInSeconds;
        else if ( _duration > maxDurationInSeconds )
          duration = maxDurationInSeconds;
      }
      return _duration;
    }
    set
    {
      _duration = value;
      _baseSpeed = _movable.speed;
      // Example: 300 units in a clamped 0.5 s gives a speed of 600.
      _movable.speed = distance / _duration;
    }
  }
  
  override public float minDurationInSeconds
  {
    get
    {
      if ( compensation )
        return effectDescriptor.minCompensationDurationInSeconds;
      return base.minDurationInSeconds;
    }
  }

  override public float maxDurationInSeconds
  {
    get
    {
      if ( compensation )
        return effectDescriptor.maxCompensationDurationInSeconds;
      return base.maxDurationInSeconds;
    }
  }

  private float _distance = -1;
  public float distance
  {
    get
    {
      Vector3 me = go.transform.position;
      Vector3 ta = target;
      // Dropping z means only the planar distance counts.
      me.z = 0;
      ta.z = 0;
      _distance = Vector3.Distance(me, ta);
      return _distance;
    }
  }
  
  override public void PrepareToStart()
  {
    _profileData.freeze = true;
  }
  
  #endregion
  
  private float _baseSpeed = -1;
  
  public MovableEffect ( EffectDescriptor ed  ) : base(ed)
  {
  }
  
  private void ArrivedHandler()
  {
    // The handler unsubscribes first, so each start leaves it registered exactly once.
    _movable._movementController.onArrived -= ArrivedHandler;
    if ( effectDescriptor.loop ) {
      go.transform.position = _startPosition;
      _Start(true);
    }
    else {
      Stop();
    }
  }
  
  private Vector3 _startPosition;
  protected override void _Start( bool loop )
  {
    _startPosition = go.transform.position;
    
    _movable.movementController.FireTargetChanged(target, "MovableEffect._Start");
    
    _movable.movementController.onArrived += ArrivedHandler;
  }
  
  protected override void _Pause() {}
  protected override void _Unpause() {}
  
  protected override void _Stop()
  {
    _movable._movementController.FireAbortMovement("MovableEffect._Stop");
    _movable._movementController.onArrived -= ArrivedHandler;
    // Speed is restored only if the duration setter ever replaced it.
    if ( _baseSpeed != -1 )
      _movable.speed = _baseSpeed;
    if ( mce != null)
      _profileData.viewValue += mce._v;
    _profileData.freeze = false;
  }
}
