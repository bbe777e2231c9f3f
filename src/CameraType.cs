/// <summary>
/// Three camera kinds; ROOF is zero, so it is the default value.
/// </summary>
public enum CameraType
{
    ROOF,
    GUI,
    OTHER
}
