// Stand-in of NGUI (UI plug-in): UIDraggableCamera, a camera moved by dragging and scrolling.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	/// <summary>
	/// Moves the camera against the drag, so the content follows the pointer.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		transform.localPosition -= new Vector3(delta.x, delta.y, 0f);
	}

	/// <summary>
	/// Scrolls as a drag of delta along both axes.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}
		Drag(Vector2.one * delta);
	}
}
