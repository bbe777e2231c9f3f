/// <summary>
/// Two ticket kinds; RepinFruitReady is zero and the default value.
/// </summary>
public enum TicketTypes
{
    RepinFruitReady,
    PotUsed
}
