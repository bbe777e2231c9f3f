// Stand-in of NGUI (UI plug-in): UIDraggablePanel, a clipped panel whose content is dragged.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>
	/// Moves the panel's content by the offset; the clipping window stays where it was on screen.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 window = panel.clipRange;
		panel.clipRange = new Vector4(window.x - relative.x, window.y - relative.y, window.z, window.w);
	}
}
