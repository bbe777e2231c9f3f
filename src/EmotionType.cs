/// <summary>
/// Emotion levels; MAX is last with value 4, the count of those before it.
/// </summary>
public enum EmotionType
{
    NEGATIVE,
    NEUTRAL,
    POSSITIVE,
    HAPPY,
    MAX
}
