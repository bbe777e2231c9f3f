// Stand-in of NGUI (UI plug-in): UIAnchor, keeping its object at a side of the camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		Top,
		Center,
	}

	public Camera uiCamera;
	public Side side = Side.Center;

	/// <summary>
	/// Places the object, at its own depth, where the camera sees the middle of the screen's top edge
	/// (Top) or the screen's centre.
	/// </summary>
	protected virtual void Update()
	{
		float y = (side == Side.Top) ? Screen.height : Screen.height * 0.5f;
		Vector3 world = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, y, 0f));
		transform.position = new Vector3(world.x, world.y, transform.position.z);
	}
}
