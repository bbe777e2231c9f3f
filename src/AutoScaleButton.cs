/*
 * Resizes a button's background sprite to fit its label, plus fixed padding, whenever the label's
 * size changes.
 */
using UnityEngine;

internal class AutoScaleButton : MonoBehaviour
{
	private void Update()
	{
		Debug.Log(string.Empty);
		if (this.label.relativeSize != this.lastSize)
		{
			this.lastSize = this.label.relativeSize;
			// Label size times label scale gives its on-screen extent. For example, relative size
			// (2, 1) at scale (20, 20) is (40, 20), so the field becomes (100, 50) after adding 60
			// and 30.
			Vector2 scaledSize = new Vector2(this.label.relativeSize.x * this.label.transform.localScale.x, this.label.relativeSize.y * this.label.transform.localScale.y);
			this.field.transform.localScale = new Vector3(scaledSize.x + 60f, scaledSize.y + 30f, this.field.transform.localScale.z);
		}
	}

	public UISprite field;

	public UILabel label;

	private Vector2 lastSize;
}
