/// <summary>
/// Hides all windows, or shows one panel picked by PanelType.
/// </summary>
public interface IWindowHideable
{
    void HideAllWindows();
    void ShowPanel(PanelType type);
}
