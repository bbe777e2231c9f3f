/// <summary>
/// Names of the clips an NGUIAnimation object holds; the name is the clip name.
/// </summary>
public enum AnimationType
{
	Play
}
