/// <summary>
/// Names of localization repositories, with None as the zero default.
/// </summary>
public enum LocalizationRepositoryTypes
{
    None,
    Comics,
    Awards,
    MainMenu,
    Credits,
    Tutorial,
    Game,
    GameMenu,
    Diary,
    Tips,
    InitRepository
}
