// Stand-in of NGUI (UI plug-in): UIAtlas, the material its sprites are drawn with.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material _material;

	public Material spriteMaterial
	{
		get { return _material; }
	}
}
