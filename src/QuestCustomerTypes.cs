/// <summary>
/// Quest customer categories, with None at zero and Achievement last.
/// </summary>
public enum QuestCustomerTypes
{
	None,
	Base,
    Neighbor,
    Additional,
    Compose,
    Trigger,
    Tutorial,
	Achievement
}
