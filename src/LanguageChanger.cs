using UnityEngine;

/// <summary>
/// Class that defines the language displayed.
/// </summary>
public class LanguageChanger : MonoBehaviour
{
	/// <summary>
	/// Language to display.
	/// </summary>
	public Languages language;

	/// <summary>
	/// App name in russian.
	/// </summary>
	public string russianName = "Sky high farm";

	/// <summary>
	/// App name in english.
	/// </summary>
	public string englishName = "Sky high farm";

	/// <summary>
	/// Is the game version with cheat codes?
	/// </summary>
	public bool withCheats = true;

	/// <summary>
	/// Initialization before script start running scripts.
	/// </summary>
	private void Awake()
	{
		// Runs in Awake so the language is set before localizers read it; later changes do not
		// refresh texts already translated.
		LocalizationModel.lang = language;
		Service.GameService.enableCheats = withCheats;
	}

	/// <summary>
	/// Get app name depending on selected language.
	/// </summary>
	/// <returns>App name.</returns>
	public string GetAppName()
	{
		switch (language)
		{
			case Languages.Russian: { return russianName; }
			// Any language other than Russian gets the English name.
			case Languages.English:
			default:
				{
					return englishName;
				}
		}
	}
}
