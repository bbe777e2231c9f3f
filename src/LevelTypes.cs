/// <summary>
/// Levels one to ten after None at zero, so Level_N has the value N.
/// </summary>
public enum LevelTypes {
	None,
	Level_1,
	Level_2,
	Level_3,
	Level_4,
	Level_5,
	Level_6,
	Level_7,
	Level_8,
	Level_9,
	Level_10
}
