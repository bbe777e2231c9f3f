using UnityEngine;

/// <summary>
/// Class for button definition.
/// </summary>
[System.Serializable]
public class ButtonDefinition
{
	/// <summary>
	/// Type.
	/// </summary>
	public ButtonTypes type;

	/// <summary>
	/// Position.
	/// </summary>
	public Vector3 position;

	/// <summary>
	/// Background scale.
	/// </summary>
	public Vector3 backgroundScale;

	/// <summary>
	/// Text.
	/// </summary>
	public string text;

	/// <summary>
	/// Size of the the text line.
	/// </summary>
	public int lineWidth;

	/// <summary>
	/// Position of the the text.
	/// </summary>
	public Vector3 textPosition;

	/// <summary>
	/// Scale of the the text.
	/// </summary>
	public Vector3 textScale;
}
