/// <summary>
/// Two ways to compose parts: Conjunction (and) or Disjunction (or).
/// </summary>
public enum ComposeType
{
    Conjunction,
    Disjunction
}
