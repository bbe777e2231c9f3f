using UnityEngine;

/// <summary>
/// Switcher exit dialog state.
/// </summary>
public class ExitDialogSpriteSwitcher : MonoBehaviour
{
	/// <summary>
	/// Sprite.
	/// </summary>
	public UISprite sprite;

	/// <summary>
	/// Sprite base name.
	/// </summary>
	public string baseSpriteName;

	/// <summary>
	/// Yes sprite name.
	/// </summary>
	public string yesSpriteName;

	/// <summary>
	/// No sprite name.
	/// </summary>
	public string noSpriteName;

	/// <summary>
	/// Show "yes" sprite.
	/// </summary>
	private void ShowYes()
	{
		_ShowSprite(yesSpriteName);
	}

	/// <summary>
	/// Show "no" sprite.
	/// </summary>
	private void ShowNo()
	{
		_ShowSprite(noSpriteName);
	}

	/// <summary>
	/// Show base sprite.
	/// </summary>
	private void ShowBase()
	{
		_ShowSprite(baseSpriteName);
	}

	/// <summary>
	/// Change sprite.
	/// </summary>
	/// <param name="spriteName">Sprite name.</param>
	private void _ShowSprite(string spriteName)
	{
		// Does nothing when the sprite reference or the requested name is missing, so an unset yes
		// or no name leaves the current sprite showing.
		if (sprite == null || string.IsNullOrEmpty(spriteName))
		{
			return;
		}

		sprite.spriteName = spriteName;
		// Resizes the widget to the new sprite's native pixel size, since yes, no and base sprites
		// may differ in size.
		sprite.MakePixelPerfect();
	}
}
