// Stand-in of NGUI (UI plug-in): UIAnchor, keeping its object at a side of the camera's view.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public Side side = Side.Center;

	/// <summary>
	/// Offset as a fraction of the screen size.
	/// </summary>
	public Vector2 relativeOffset = Vector2.zero;

	/// <summary>
	/// Places the object at the chosen side of the screen, keeping its depth.
	/// </summary>
	protected virtual void Update()
	{
		if (uiCamera == null)
		{
			uiCamera = Camera.main;
			if (uiCamera == null)
			{
				return;
			}
		}

		float width = Screen.width;
		float height = Screen.height;
		float x = (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) ? 0f
			: (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) ? width : width * 0.5f;
		float y = (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) ? 0f
			: (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) ? height : height * 0.5f;
		x += relativeOffset.x * width;
		y += relativeOffset.y * height;

		Vector3 world = uiCamera.ScreenToWorldPoint(new Vector3(x, y, 0f));
		Vector3 pos = transform.position;
		if (pos.x != world.x || pos.y != world.y)
		{
			transform.position = new Vector3(world.x, world.y, pos.z);
		}
	}
}
