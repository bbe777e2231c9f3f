/// <summary>
/// Five comparison kinds for a condition, with MinValue as the default.
/// </summary>
public enum ConditionTypes
{
    MinValue,
    MaxValue,
    Equal,
    Less,
    Greater
}
