/*
 * Drives a legacy Animation component found on the pooled object through the Effect lifecycle,
 * playing its default clip once or looped and stretching playback speed so the clip fills a
 * requested duration.
 */
using UnityEngine;

public class AnimationEffect : Effect
{
  private Animation _animation;
  
  //BEGIN Effect
  override public GameObject go {
    get
    {
      return _goEffect;
    }
    set
    {
      _goEffect = value;
      _animation = _goEffect.animation;
    }
  }
  
  override public float duration {
    set
    {
      if ( value != 0 ) {
        AnimationState state = _animation[_animation.clip.name];
        // Speed is clip length divided by the wanted time, so a 2 s clip asked to last 4 s plays
        // at 0.5. A value of zero is skipped so it is never used as a divisor.
        state.speed = _animation.clip.length / value;
      }
    }
    get
    {
      // A result of -1 means no Animation was found.
      return _animation == null ? -1 : _animation.clip.length;
    }
  }
  
  //END Effect
  
  public AnimationEffect ( EffectDescriptor ed ) : base(ed)
  {
  }
  
  protected override void _Start( bool loop ) 
  {
    if ( loop )
      _animation[_animation.clip.name].wrapMode = WrapMode.Loop;
    else
      _animation[_animation.clip.name].wrapMode = WrapMode.Once;

    _animation.Play();
  }
  
  protected override void _Pause()
  {
    _animation.Stop();
  }
  
  protected override void _Unpause()
  {
    _animation.Play();
  }
  
  protected override void _Stop()
  {
    _animation.Rewind();
    _animation.Stop();
  }
}
