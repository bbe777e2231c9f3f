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
}
