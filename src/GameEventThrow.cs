/// <summary>
/// Moments at which a game event is raised, including action success and failure.
/// </summary>
public enum GameEventThrow
{
    OnActivate,
    OnDeactivate,
    OnComplete,
    ApplyActionSuccessful,
    ApplyActionUnsuccessful
}
