using UnityEngine;

/// <summary>
/// A speech bubble: its background is sized to cover the label's text plus padding.
/// </summary>
public class NGUIBubbleMenu : MonoBehaviour
{
	public UILabel label;

	public UISprite background;

	public Vector2 padding = new Vector2(60f, 30f);

	/// <summary>
	/// Label size times its scale gives the size the background must cover; a 100 by 20 label with
	/// the default padding gives a 160 by 50 background.
	/// </summary>
	public void Resize()
	{
		Vector2 size = new Vector2(label.relativeSize.x * label.transform.localScale.x, label.relativeSize.y * label.transform.localScale.y);
		background.transform.localScale = new Vector3(size.x + padding.x, size.y + padding.y, background.transform.localScale.z);
	}
}
