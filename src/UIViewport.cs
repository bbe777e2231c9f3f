using UnityEngine;

/// <summary>
/// Simple script that matches a camera's rectangle to that of the target viewport.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	/// <summary>
	/// Source camera used to calculate the viewpoint.
	/// </summary>

	public Camera sourceCamera;

	/// <summary>
	/// If specified, the source camera will be adjusted to match this transform's world position when this camera's viewpoint gets adjusted.
	/// </summary>

	public Transform topLeft;

	/// <summary>
	/// If specified, the source camera will be adjusted to match this transform's world position when this camera's viewpoint gets adjusted.
	/// </summary>

	public Transform bottomRight;

	/// <summary>
	/// What size the source camera's viewport gets set to when this camera's viewport rect is at its maximum = Camera.rect(1f, 1f).
	/// </summary>

	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Normalized viewport rect. y and height come from bottomRight because screen y grows
			// upward. Example: on a 1000x500 screen with tl (100,400) and br (500,100), the rect
			// is (0.1, 0.2, 0.4, 0.6).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
			float size = fullSize * rect.height;

			// Assigns only on change, because this runs every frame and also in the editor.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
