// Stand-in of NGUI (UI plug-in): UISpriteAnimation, cycling a sprite through atlas sprites at a frame rate.
// The stand-in's atlases hold no sprites, so it keeps its frame rate and shows no frames.
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int _fps = 30;

	public int framesPerSecond
	{
		get { return _fps; }
		set { _fps = value; }
	}

	/// <summary>
	/// Goes back to the first frame and plays again.
	/// </summary>
	public void Reset()
	{
	}
}
