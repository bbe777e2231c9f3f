/*
 * Scene component that hands out effects built on pooled prefabs and runs them to completion.
 * GetEffect looks up the descriptor by type, builds the Effect through the factory and takes a
 * free object from the reuse pool. PlayControlledEffect then starts the effect now or after a
 * delay. Each frame, Update stops controlled effects whose elapsed time exceeds their duration.
 * Their onStopped callback queues them for removal and return to the pool. Higher-level helpers
 * set up currency-change and fireworks effects on top of this path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Service;

public class EffectManager : MonoBehaviour
{
  /// <summary>
  /// These descriptors are filled in the Inspector, and only the first one for each effect type is
  /// used.
  /// </summary>
  public EffectDescriptor[] effects;
  
  Dictionary<EffectTypes, EffectDescriptor> effectDescriptors
  {
    get {
      // Lazy init lets descriptor lookups work before this component's Start has run.
      if (!_inited)
        _Init();
      return _effectDescriptors;
    }
  }
  
  List<Effect> _controlledEffects = new List<Effect>();
  List<Effect> _controlledLazyEffects = new List<Effect>();
  List<Effect> _removedEffects = new List<Effect>();

  EffectFactory _factory = EffectFactory.instance;

  #region MovableChangeEffect
  /// <summary>
  /// Flies a currency counter toward a profile display. It picks the money or crystal movable
  /// effect, wires up its MoneyChangeEffect, and returns the effect's duration. It returns 0 when
  /// nothing is played.
  /// </summary>
  public float PlayMovableChangeEffect( int diff, CurrencyTypes currency, bool compensation, ProfileData targetProfileData, Transform effectParent, bool parentChild = false)
  {
    if ( diff == 0 )
      return 0;

    float duration = 0;
    // This works on the manager registered with GameService in Awake, not necessarily on this
    // instance.
    EffectManager em = GameService.instance.effectManager;
    Effect effect = null;
    EffectTypes et = currency == CurrencyTypes.Money ? EffectTypes.MoneyMovable : EffectTypes.CrystalsMovable;

    if (!em.GetEffect(et, effectParent, parentChild, out effect))
      return duration;

    MovableEffect me = effect as MovableEffect;
    MoneyChangeEffect mce = null;
    
    if (!Utils.GetValidatedComponent<MoneyChangeEffect>(effect.go, out mce)) {
      em.ReleaseEffect(effect);
      return duration;
    }
    
    me.compensation = compensation;
    me.mce = mce;
    
    // Without an explicit target, the profile data for the effect's currency is used.
    if ( targetProfileData == null ) {
      switch( me.effectDescriptor.effectType ) {
        case EffectTypes.MoneyMovable : targetProfileData = GameService.instance.moneyProfileData; break;
        case EffectTypes.CrystalsMovable : targetProfileData = GameService.instance.crystalsProfileData; break;
      }
    }
    
    me.targetProfileData = targetProfileData;
      
    mce.negative = false;
    mce.negativeUp = false;
    mce.positive = true;
    mce.positiveUp = true;

    // SetValue decides whether anything is shown. When it returns false, the pooled object is
    // released instead of played.
    if ( mce.SetValue(diff, currency) ) {
      // The 0.01 s delay sends the effect through the coroutine path, so PrepareToStart runs now
      // but the movement starts later.
      em.PlayControlledEffect(effect, 0.01f);
      // For a MovableEffect this is distance over speed, clamped to its minimum and maximum and
      // measured from the position set by GetEffect.
      duration = effect.duration;
    }
    else
      em.ReleaseEffect(effect);
    
    return duration;
  }
  #endregion
  
  #region CurrencyChangeEffect
  /// <summary>
  /// Works like the movable variant, but plays a stationary change effect at once, and the caller
  /// chooses which of the four sign flags on MoneyChangeEffect are set.
  /// </summary>
  public float PlayCurrencyChangeEffect( int diff, CurrencyTypes currency, bool negative, bool negativeUp, bool positive, bool positiveUp,  Transform effectParent, bool parentChild)
  {
    if ( diff == 0 )
      return 0;

    float duration = 0;
    EffectManager em = GameService.instance.effectManager;
    Effect effect = null;

    if (!em.GetEffect(EffectTypes.MoneyChange, effectParent, parentChild, out effect))
      return duration;

    MoneyChangeEffect mce = null;
    if (!Utils.GetValidatedComponent<MoneyChangeEffect>(effect.go, out mce)) {
      em.ReleaseEffect(effect);
      return duration;
    }
    
    mce.negative = negative;
    mce.negativeUp = negativeUp;
    mce.positive = positive;
    mce.positiveUp = positiveUp;

    if ( mce.SetValue(diff, currency) ) {
      em.PlayControlledEffect(effect);
      duration = effect.duration;
    }
    else
      em.ReleaseEffect(effect);
    
    return duration;
  }
  #endregion
  
  #region FirewoksEffect
  /// <summary>
  /// Spawns count green fireworks on a ring of radius 200 around the parent, each delayed step
  /// seconds more than the one before.
  /// </summary>
  public List<Effect> PlayFirewoksEffect( int count, float step, Transform effectParent = null, bool parentChild = false )
  {
    // A count of zero returns null rather than an empty list.
    if ( count == 0 )
      return null;

    List<Effect> fireworks = new List<Effect>( count );
    Effect e = null;
    
    float D = 200;
    Vector3 p = Vector3.zero;
    // R is the angle between ring slots. Each firework takes a random slot, so several can share
    // one. Example: with count 4, R is 90 degrees, and slot 1 gives the offset (200, 0, -1000)
    // from the centre.
    float R = 360f / count * Mathf.Deg2Rad;
    
    if ( effectParent != null)
      p = effectParent.position;
    
    for (int i=0;i<count;++i) {
      if ( GetEffect( EffectTypes.FireworksGreen, effectParent, parentChild, out e ) ) {
        int n = UnityEngine.Random.Range(0,count);
        Vector3 a = new Vector3( D * Mathf.Sin( R*(n) ), D * Mathf.Cos( R*(n) ), -1000 );
        e.go.transform.position = p + a;
        PlayControlledEffect( e, step * i );
        // Only effects that were actually obtained are added, so the list can be shorter than
        // count.
        fireworks.Add( e );
      }
    }
    return fireworks;
  }
  #endregion

  #region GetEffect
  public bool GetEffect( EffectTypes effectType, Vector3 effectPosition, out Effect effect )
  {
    ReusableObjectService reusableObjectService = ReusableObjectService.instance;

    EffectDescriptor effectDescriptor = null;
    
    effect = null;
    
    if (!EffectTypeToEffectDescriptor(effectType, out effectDescriptor))
      return false;

    effect = _factory.CreateEffect(effectDescriptor);
    // nextFree takes an object from the pool keyed by the descriptor's prefab name, and
    // ReleaseEffect returns it under the same key.
    effect.go = reusableObjectService[effectDescriptor.prefabName].nextFree;
    effect.go.transform.parent = null;
    effect.go.transform.position = effectPosition;
    return true;
  }
  
  public bool GetEffect( EffectTypes effectType, Transform parent, bool parentChild, out Effect effect )
  {
    ReusableObjectService reusableObjectService = ReusableObjectService.instance;

    EffectDescriptor effectDescriptor = null;
    
    effect = null;
    
    if (!EffectTypeToEffectDescriptor(effectType, out effectDescriptor))
      return false;

    effect = _factory.CreateEffect(effectDescriptor);
    effect.go = reusableObjectService[effectDescriptor.prefabName].nextFree;
    // A parented effect sits at its parent's origin. Otherwise the effect is detached, placed at
    // the parent's world position or at the origin, and pushed to z -2000.
    if ( parentChild && parent != null ) {
      effect.go.transform.parent = parent;
      effect.go.transform.localPosition = Vector3.zero;
    }
    else {
      effect.go.transform.parent = null;
      if ( parent != null ) {
        effect.go.transform.position = parent.position;
      }
      else {
        effect.go.transform.localPosition = Vector3.zero;
      }
      
      // Once unparented, localPosition equals world position, so only z changes here.
      Vector3 direction = effect.go.transform.localPosition;

      direction.z = -2000f;
      
      effect.go.transform.localPosition = direction;
    }
    // Scale is reset because pooled objects are reused across calls.
    effect.go.transform.localScale = Vector3.one;
    return true;
  }
  #endregion
  
  #region PlayEffect
  public bool PlayControlledEffect( Effect effect, float time = 0 )
  {
    effect.PrepareToStart();
    // Only non-looping effects are controlled, since Update ends them by comparing elapsed time
    // with duration. A looping effect is returned to the pool and refused.
    if ( !effect.effectDescriptor.loop ) {
      if (time == 0)
        return AddToControlled( effect );
      else
        return AddToControlledLazy( effect, time );
    }
    else {
      ReleaseEffect( effect );
      Debug.LogWarning("[EffectManager.PlayControlledEffect] try to control loop effect.");
      return false;
    }
  }
  
  public bool AddToControlled ( Effect effect )
  {
    // Subscribing before the start means that stopping always brings the effect to the removal
    // queue.
    effect.onStopped += OnStoppedEffect;
    _controlledEffects.Add( effect );
    return PlayEffect( effect );
  }

  public bool AddToControlledLazy ( Effect effect, float time )
  {
    // Delayed effects are tracked separately until the coroutine moves them into the controlled
    // list.
    _controlledLazyEffects.Add( effect );
    StartCoroutine( _LazyPlayControlledEffect( effect, time ) );
    return true;
  }

  public bool PlayEffect(Effect effect)
  {
    if ( effect == null )
      return false;
    
    return effect.Start();
  }
  
  public bool PlayEffect( EffectTypes effectType, Transform parent, bool parentChild = true )
  {
    Effect effect = null;
    
    if ( !GetEffect( effectType, parent, parentChild, out effect ) )
      return false;
    
    return PlayControlledEffect( effect );
  }
  #endregion
  
  #region ReleaseEffect
  public bool ReleaseEffect( Effect effect )
  {
    if ( effect == null )
      return false;
    
    // Descriptors of type None are left untouched and report false.
    if ( effect.effectDescriptor.effectType == EffectTypes.None )
      return false;
    
    ReusableObjectService reusableObjectService = ReusableObjectService.instance;

    // The effect's game-event handlers are unsubscribed before its object goes back to the pool.
    effect.Release();
    
    if ( effect.go != null ) {
      effect.go.transform.parent = null;
      reusableObjectService[ effect.effectDescriptor.prefabName ].FreeObject( effect.go, null );
    }
    return true;
  }
  #endregion

  public bool EffectTypeToEffectDescriptor( EffectTypes effectType, out EffectDescriptor effectDescriptor)
  {
    effectDescriptor = null;
    return effectDescriptors.TryGetValue(effectType, out effectDescriptor);
  }

  #region Mono support
  private void Awake()
  {
    GameService.instance.effectManager = this;
  }
  
  private void Start()
  {
    _Init();
  }
  
  IEnumerator _LazyPlayControlledEffect(Effect effect, float time)
  {
    yield return new WaitForSeconds( time );
    
    _controlledLazyEffects.Remove( effect );
    
    AddToControlled( effect );
  }
  
  private void OnStoppedEffect( Effect effect )
  {
    effect.onStopped -= OnStoppedEffect;
    _removedEffects.Add( effect );
  }
  
  private void Update()
  {
    if (_controlledEffects.Count == 0 && _removedEffects.Count == 0)
      return;
    
    float currentTime = GameService.instance.currentTime;

    // Stopping fires onStopped, which only appends to _removedEffects, so the list being iterated
    // does not change inside this loop. A duration of -1, which effects report when a component is
    // missing, makes the effect stop on the next frame.
    foreach(Effect effect in _controlledEffects) {
      if (
        effect != null
        &&
        currentTime - effect.startedTime > effect.duration
      ) {
        effect.Stop();
      }
    }
    
    // Removal and release happen after the scan, so the controlled list is changed outside its own
    // enumeration.
    foreach(Effect effect in _removedEffects) {
      _controlledEffects.Remove( effect );
      ReleaseEffect(effect);
    }
    _removedEffects.Clear();
  }

  private void OnDestroy()
  {
    // Hands this manager to the game progress dispatcher. Effect instances listen there through
    // onDestroyEffectManager and release themselves through the manager they receive.
    GameService.instance.gameProgress.eventDispatcher.FireEvent( this );
  }
  #endregion
  
  #region Init
  private bool _inited;
  private Dictionary<EffectTypes, EffectDescriptor> _effectDescriptors;
  private void _Init()
  {
    if (_inited)
      return;
    
    _inited = true;
    
    _effectDescriptors = new Dictionary<EffectTypes, EffectDescriptor>(effects.Length);

    foreach( EffectDescriptor effectDescriptor in effects ) {
      // A duplicate effect type keeps the first descriptor and ignores later ones.
      if (!_effectDescriptors.ContainsKey(effectDescriptor.effectType))
        _effectDescriptors.Add(effectDescriptor.effectType, effectDescriptor);
    }
  }
  #endregion
}
