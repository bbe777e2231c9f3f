/// <summary>
/// UI kinds; Any and None sit mid-list at 8 and 9, with more values after them.
/// </summary>
public enum UITypes
{
	Achievement,
	Diary,
	FactoryCraft,
	MenuAwards,
	Menu,
	MenuOptions,
	Shop,
	Statistic,
	Any,
	None,
	ShopButton,
    Mode,
	MapLevelCards
}
