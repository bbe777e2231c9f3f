/*
 * A tip with just an icon: Init sets the atlas and sprite and sizes the sprite to its pixel
 * dimensions with MakePixelPerfect.
 */
using UnityEngine;

// ==================================================================================== //
public class PlayerTips : GOTips
{
	public UISprite spriteIcon;

	// ------------------------------------------------------------------------------------ //
	public void Init(UIAtlas atlas, string spriteName)
	{
		spriteIcon.atlas = atlas;
		spriteIcon.spriteName = spriteName;
		spriteIcon.MakePixelPerfect();
	}
}
