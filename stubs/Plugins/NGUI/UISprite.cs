// Stand-in of NGUI (UI plug-in): UISprite, a widget showing one named sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas _atlas;
	[SerializeField] string _spriteName;

	public UIAtlas atlas
	{
		get { return _atlas; }
		set
		{
			if (_atlas != value)
			{
				_atlas = value;
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return _spriteName; }
		set
		{
			if (_spriteName != value)
			{
				_spriteName = value;
				mChanged = true;
			}
		}
	}

	public override Material material
	{
		get { return (_atlas != null) ? _atlas.spriteMaterial : null; }
	}

	/// <summary>
	/// Scales the sprite to its pixel size in the atlas, when the atlas knows the sprite.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sprite = (_atlas != null) ? _atlas.GetSprite(_spriteName) : null;
		if (sprite != null)
		{
			Vector3 scale = cachedTransform.localScale;
			cachedTransform.localScale = new Vector3(Mathf.Round(sprite.outer.width), Mathf.Round(sprite.outer.height), scale.z);
		}
		base.MakePixelPerfect();
	}
}
