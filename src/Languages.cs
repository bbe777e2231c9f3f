/// <summary>
/// Two languages; Russian is zero, so it is the default value.
/// </summary>
public enum Languages
{
    Russian,
    English
}
