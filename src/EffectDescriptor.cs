/*
 * Serializable settings for one effect: prefab name, type, family (particle system by default),
 * looping, a duration of -1 by default, and min and max seconds for duration and compensation.
 */
using System;

[Serializable]
public class EffectDescriptor
{
    public string prefabName;
    public EffectTypes effectType;
    public bool loop;
    public float duration = -1f;
    public float minDurationInSeconds = 0.2f;
    public float maxDurationInSeconds = 1f;
    public float minCompensationDurationInSeconds = 0.2f;
    public float maxCompensationDurationInSeconds = 1f;
    public EffectFamilyTypes effectFamily = EffectFamilyTypes.ParticleSystem;
}
