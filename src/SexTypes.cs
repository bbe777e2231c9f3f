/// <summary>
/// Two values, Male and Female; Male is zero, so it is the default.
/// </summary>
public enum SexTypes
{
    Male,
    Female
}
