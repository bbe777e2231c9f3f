/// <summary>
/// Class presets alias - sprite.
/// </summary>
[System.Serializable]
public class SpecialSymbol
{
	/// <summary>
	/// Alias.
	/// </summary>
	public string code;

	/// <summary>
	/// Atlas.
	/// </summary>
	public UIAtlas atlas;

	/// <summary>
	/// Atlas Sprite name.
	/// </summary>
	public string spriteName;
}
