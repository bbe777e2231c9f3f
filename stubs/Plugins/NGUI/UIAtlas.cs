// Stand-in of NGUI (UI plug-in): UIAtlas, a material with named sprite rectangles.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] Material _material;
	[SerializeField] List<Sprite> _sprites = new List<Sprite>();

	public Material spriteMaterial
	{
		get { return _material; }
	}

	public List<Sprite> spriteList
	{
		get { return _sprites; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		for (int i = 0; i < _sprites.Count; i++)
		{
			if (_sprites[i].name == name)
			{
				return _sprites[i];
			}
		}
		return null;
	}
}
