/// <summary>
/// Customer characters, each named, after None at zero.
/// </summary>
public enum PersonCustomerTypes
{
    None,
    Auntie,
    Father,
    GG,
    Giuzeppe,
    Huan,
    Bond_James_Bond
}
