// Stand-in of NGUI (UI plug-in): UIDragCamera, passing drags on its object to a draggable camera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour
{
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
		if (enabled && gameObject.activeInHierarchy && draggableCamera != null)
		{
			draggableCamera.Drag(delta);
		}
	}
}
