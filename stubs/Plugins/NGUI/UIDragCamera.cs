// Stand-in of NGUI (UI plug-in): UIDragCamera, passing drags on its object to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
	/// <summary>
	/// The camera dragged; without one set, the nearest one up the hierarchy is taken on Awake.
	/// </summary>
	public UIDraggableCamera draggableCamera;

	void Awake()
	{
		if (draggableCamera == null)
		{
			draggableCamera = NGUITools.FindInParents<UIDraggableCamera>(gameObject);
		}
	}

	void OnDrag(Vector2 delta)
	{
		bool live = enabled && gameObject.activeInHierarchy;
		if (live && draggableCamera != null)
		{
			draggableCamera.Drag(delta);
		}
	}
}
