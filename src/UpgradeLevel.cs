/// <summary>
/// Upgrade levels one to seven after None, so Ln has the value n.
/// </summary>
public enum UpgradeLevel
{
	None,
	L1,
	L2,
	L3,
	L4,
	L5,
	L6,
	L7
}
