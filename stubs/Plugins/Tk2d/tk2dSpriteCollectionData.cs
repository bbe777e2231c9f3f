// Stand-in of 2D Toolkit (sprite plug-in): tk2dSpriteCollectionData, the built sprites of a
// collection, and tk2dSpriteDefinition, one sprite of it.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count
	{
		get { return spriteDefinitions.Length; }
	}

	/// <summary>
	/// Index of the sprite with this name; 0 (the first sprite) when there is none.
	/// </summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		return 0;
	}
}
