/*
 * Plays a ParticleSystem found on the pooled object, mapping the Effect lifecycle onto Play, Pause
 * and Stop for the system and its children.
 */
using UnityEngine;

public class ParticleSystemEffect : Effect
{
  private ParticleSystem _ps;
  
  //BEGIN Effect
  override public GameObject go {
    get
    {
      return _goEffect;
    }
    set
    {
      _goEffect = value;
      _ps = _goEffect.GetComponent<ParticleSystem>();
    }
  }
  
  override public float duration {
    set
    {
	  // Playback speed scales the system's duration to the requested time, so a 2 s system asked
	  // to last 1 s plays at speed 2.
	  if ( value != 0 && _ps != null )
        _ps.playbackSpeed = _ps.duration / value;
    }
    get
    {
      // A missing system stops the effect and reports -1.
      if ( _ps == null ) {
        Stop();
        return -1;
      }
        
      return (_ps.duration);
    }
  }
  
  //END Effect
  
  public ParticleSystemEffect ( EffectDescriptor ed  ) : base(ed)
  {
  }
  
  protected override void _Start( bool loop ) 
  {
    // Start has already set the started flag, so this Stop runs fully and fires onStopped before
    // onStarted.
    if ( _ps == null ) {
      Stop();
      return;
    }

    _ps.loop = loop;
    _ps.Play();
  }
  
  protected override void _Pause()
  {
    if ( _ps == null ) {
      Stop();
      return;
    }

    _ps.Pause(true);
  }
  
  protected override void _Unpause()
  {
    if ( _ps == null ) {
      Stop();
      return;
    }

    _ps.Play(true);
  }
  
  protected override void _Stop()
  {    
    if ( _ps == null )
      return;

    _ps.Stop(true);
  }
}
