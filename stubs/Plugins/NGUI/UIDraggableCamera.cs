// Stand-in of NGUI (UI plug-in): UIDraggableCamera, a camera moved by dragging and scrolling.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>
	/// Axes the camera may move along (1 free, 0 locked).
	/// </summary>
	public Vector2 scale = Vector2.one;
	public float scrollWheelFactor = 1f;

	/// <summary>
	/// Moves the camera against the drag, so the content follows the pointer.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		transform.localPosition -= offset;
	}

	/// <summary>
	/// Scrolls as a drag of delta times scrollWheelFactor along the free axes.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		Drag(Vector2.one * (delta * scrollWheelFactor));
	}
}
