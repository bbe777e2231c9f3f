/// <summary>
/// Effect families, with None as the zero default before three kinds.
/// </summary>
public enum EffectFamilyTypes
{
    None,
    ParticleSystem,
    Animation,
    Movable
}
