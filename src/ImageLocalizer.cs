/*
 * Sets the sprite name in Awake from the static language: rusName for Russian, engName for every
 * other language.
 */
using UnityEngine;

class ImageLocalizer : MonoBehaviour
{
	public UISprite sprite;
	public string engName;
	public string rusName;

	private void Awake()
	{
		switch (LocalizationModel.lang)
		{
			case Languages.Russian:
				sprite.spriteName = rusName;
				break;
			
			case Languages.English:
			default:
				sprite.spriteName = engName;
				break;
		}
	}
}
