/// <summary>
/// Two pot kinds, Pot and PotTree; Pot is the default.
/// </summary>
public enum PotTypes
{
    Pot,
    PotTree
}
