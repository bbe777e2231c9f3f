/*
 * Base lifecycle for a visual effect bound to a pooled GameObject. Start, Pause, Unpause and Stop
 * update the shared state flags, call the matching virtual hook that a subclass overrides, then
 * fire the matching callback. While started, the effect listens on the game progress dispatcher:
 * it pauses when play mode is left and resumes when play mode returns. It also releases itself
 * through an effect manager when that manager is destroyed. Durations and the loop flag come from
 * the descriptor unless a subclass overrides them.
 */
using UnityEngine;
using System;
using Service;

[System.Serializable]
public class Effect  
{
  //BEGIN Delegate_Event
  
  public delegate void EffectHandler( Effect effect );
  
  private EffectHandler _onStarted;
  public EffectHandler onStarted {
    set { _onStarted = value; }
    get { return _onStarted; }
  }
  
  private EffectHandler _onStopped;
  public EffectHandler onStopped {
    set { _onStopped = value; }
    get { return _onStopped; }
  }
  
  private EffectHandler _onPaused;
  public EffectHandler onPaused {
    set { _onPaused = value; }
    get { return _onPaused; }
  }
  
  private EffectHandler _onUnpaused;
  public EffectHandler onUnpaused {
    set { _onUnpaused = value; }
    get { return _onUnpaused; }
  }
  
  private bool _started;
  public bool started {
    get { return _started; }
  }

  private bool _paused;

  private bool _stopped;
  public bool stopped {
    get { return _stopped; }
  }
  
  //END Delegate_Event

  //BEGIN Effect

  private EffectDescriptor _effectDescriptor;
  protected GameObject _goEffect;
  virtual public GameObject go {
    get
    {
      return _goEffect;
    }
    set
    {
      _goEffect = value;
    }
  }
  
  public EffectDescriptor effectDescriptor {
    get
    {
      return _effectDescriptor;
    }
  }
  
  private float _startedTime;
  public float startedTime {
    get { return _startedTime; }
  }

  virtual public float duration { set{} get { return _effectDescriptor.duration; } }
  virtual public float minDurationInSeconds { set{} get { return _effectDescriptor.minDurationInSeconds; } }
  virtual public float maxDurationInSeconds { get { return _effectDescriptor.maxDurationInSeconds; } }
  
  public Effect ( EffectDescriptor ed  )
  {
    _effectDescriptor = ed;
  }

  virtual public void PrepareToStart()
  {
  }
  
  public void Release()
  {
    _Handlers(false);
  }

  /// <summary>
  /// DynamicInvoke passes this effect as the single argument, and null handlers are skipped.
  /// </summary>
  public void _FireEvent (Delegate handler)
  {
    if (handler != null) {
      handler.DynamicInvoke(this);
    }
  }
  
  public bool Start()
  {
    return Start(_effectDescriptor.loop);
  }
  
  public bool Start(bool loop)
  {
    // Restarting a running effect first runs the full Stop path, so subscribers see onStopped
    // before the new onStarted.
    if (_started) {
      Stop();
    }
    
    _Handlers(true);

    // EffectManager compares this start time with the duration to decide when to stop the effect.
    _startedTime = GameService.instance.currentTime;
    _started = true;
    _paused = false;
    _stopped = false;

    _Start(loop);
    _FireEvent(_onStarted);
    
    return true;
  }
  
  public bool Pause()
  {
    // Pause does not check whether the effect is already paused, so the hook and onPaused run
    // again on each call.
    if (!_started) return false;
    
    _Pause();
    
    _paused = true;
    
    _FireEvent(_onPaused);

    return true;
  }
  
  public bool Unpause()
  {
    if (!_paused) return false;
    
    _paused = false;

    _Unpause();
    
    _FireEvent(_onUnpaused);
    
    return true;
  }
  
  public bool Stop()
  {
    if (!_started) return false;

    // The flags are cleared before the hook and the callback, so handlers that react to onStopped
    // already see the effect as not started.
    _stopped = true;
    
    _started = false;
    _paused = false;

    _Handlers(false);

    _Stop();

    _FireEvent(_onStopped);
    
    return true;
  }
  
  virtual protected void _Start( bool loop  ) {}
  virtual protected void _Pause() {}
  virtual protected void _Unpause() {}
  virtual protected void _Stop() {}
  
  private void GameModeChangedHandler(GameModes oldMode, GameModes newMode)
  {
    // If no time has passed since the start, the effect only unsubscribes instead of pausing or
    // resuming.
    if ( GameService.instance.currentTime <= startedTime ) {
      Release();
      return;
    }
    
    // Leaving Play pauses the effect. Entering Play from another mode unpauses it, which does
    // nothing unless the effect was paused.
    if (oldMode == GameModes.Play) {
      Pause();
    }
    
    else if (newMode == GameModes.Play) {
      Unpause();
    }
  }
  
  private void DestroyEffectManagerHandler( EffectManager effectManager )
  {
    effectManager.ReleaseEffect( this );
  }

  private bool _handlersWereAdded;
  private void _Handlers( bool addHandlers )
  {
    // The flag makes adding and removing idempotent, so Start, Stop and Release can each call this
    // without subscribing twice.
    if ( addHandlers == _handlersWereAdded )
      return;
    
    _handlersWereAdded = addHandlers;
    
    GameProgressEventDispatcher eventDispatcher = GameService.instance.gameProgress.eventDispatcher;
    
    if ( addHandlers ) {
      eventDispatcher.onDestroyEffectManager += DestroyEffectManagerHandler;
      eventDispatcher.onGameModeChanged += GameModeChangedHandler;
    }
    else {
      eventDispatcher.onDestroyEffectManager -= DestroyEffectManagerHandler;
      eventDispatcher.onGameModeChanged -= GameModeChangedHandler;
    }
  }

  //END Effect
}
