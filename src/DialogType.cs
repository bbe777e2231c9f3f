/// <summary>
/// Two dialog layouts, each named by the buttons it shows.
/// </summary>
public enum DialogType
{
    Ok_Dialog,
    Ok_Cancel_Dialog,
}
