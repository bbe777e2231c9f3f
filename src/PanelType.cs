/// <summary>
/// Panel kinds passed to IWindowHideable.ShowPanel; NONE is last, not zero.
/// </summary>
public enum PanelType
{
    MAIN,
    OPTIONS,
    ROOF_STATISTIC,
    LEVEL_STATISTIC,
    AWARDS,
    DIARY,
    PAUSE_MENU,
    HUD,
    EXIT,
    NONE
}
