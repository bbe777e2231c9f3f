// Stand-in of NGUI (UI plug-in): UIPanel, the container that draws and clips its widgets.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>
	/// Clipping window: x, y are its center, z, w its width and height in panel-local units.
	/// </summary>
	public Vector4 clipRange = Vector4.zero;

	/// <summary>
	/// Camera the panel's anchors are placed against.
	/// </summary>
	public Camera anchoringCamera;
}
