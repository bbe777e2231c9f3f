// Stand-in of NGUI (UI plug-in): UIDraggablePanel, a clipped panel whose content is dragged.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	UIPanel _panel;

	/// <summary>
	/// Moves the panel's content by the offset; the clipping window stays where it was on screen.
	/// </summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (_panel == null)
		{
			_panel = GetComponent<UIPanel>();
		}
		if (_panel != null)
		{
			Vector4 cr = _panel.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			_panel.clipRange = cr;
		}
	}
}
