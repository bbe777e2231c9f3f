/// <summary>
/// Four arrow directions; Up is zero and so the default.
/// </summary>
public enum TutorialArrowTypes
{
    Up,
    Down,
	Right,
	Left
}
