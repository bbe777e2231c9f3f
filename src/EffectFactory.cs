/*
 * A single shared factory, created lazily through a nested class's static initializer, that maps a
 * descriptor's effect family to the matching Effect subclass.
 */
using UnityEngine;

public class EffectFactory
{
  private EffectFactory() {}
  public static EffectFactory instance
  {
	get { return Nested.__instance; }
  }
  private class Nested
  {
    static Nested() {}
    internal readonly static EffectFactory __instance = new EffectFactory();
  }
  
  public Effect CreateEffect( EffectDescriptor descriptor )
  {
    switch( descriptor.effectFamily ) {
      case EffectFamilyTypes.ParticleSystem : return new ParticleSystemEffect(descriptor);
      case EffectFamilyTypes.Animation : return new AnimationEffect(descriptor);
      case EffectFamilyTypes.Movable : return new MovableEffect(descriptor);
      case EffectFamilyTypes.None : return new Effect(descriptor);
    }
    // Any family not listed in the switch yields null.
    return null;
  }
}
