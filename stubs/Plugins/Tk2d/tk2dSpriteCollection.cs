// Stand-in of 2D Toolkit (sprite plug-in): tk2dSpriteCollection, the source of a sprite collection.
using UnityEngine;

public class tk2dSpriteCollection : MonoBehaviour
{
	/// <summary>
	/// The built data the sprites use.
	/// </summary>
	public tk2dSpriteCollectionData spriteCollection;
}
