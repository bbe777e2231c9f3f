using UnityEngine;

/// <summary>
/// This script describes any dialog.
/// </summary>
public class DialogDefinition : MonoBehaviour
{
	/// <summary>
	/// Parent of the created widget.
	/// </summary>
	public Transform parent;

	/// <summary>
	/// Absolute position in scene.
	/// </summary>
	public Vector3 dialogPosition;

	/// <summary>
	/// Dialog background atals.
	/// </summary>
	public UIAtlas dialogBackgroundAtlas;

	/// <summary>
	/// Dialog background sprite name.
	/// </summary>
	public string dialogBackgroundSpriteName;

	/// <summary>
	/// Dialog background scale.
	/// </summary>
	public Vector3 dialogBackgroundScale;

	/// <summary>
	/// Dialog text.
	/// </summary>
	public string text;

	/// <summary>
	/// Size of the text line.
	/// </summary>
	public int lineWidth;

	/// <summary>
	/// Dialog text position.
	/// </summary>
	public Vector3 textPosition;

	/// <summary>
	/// Dialog text scale.
	/// </summary>
	public Vector3 textScale;

	/// <summary>
	/// Dialog type.
	/// </summary>
	public DialogType dialogType;

	/// <summary>
	/// Dialog buttons.
	/// </summary>
	public ButtonDefinition[] buttons;

	/// <summary>
	/// Should use default settings?
	/// </summary>
	public bool useDefaultSettings = true;
}
