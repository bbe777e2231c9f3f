/// <summary>
/// Task kinds: move, work and rotate, with None last, not zero.
/// </summary>
public enum TaskTypes
{
    MoveTo,
    Working,
    RotateTo,
    None
}
