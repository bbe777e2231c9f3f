/*
 * Watches a label's size each frame and, when it differs from the stored lastSize, asks the
 * NGUIBubbleMenu on the parent transform to resize.
 */
using UnityEngine;

internal class AutoScaleBriefPhraseBack : MonoBehaviour
{
	private void Update()
	{
		if (this.lastSize != this.label.relativeSize)
		{
			NGUIBubbleMenu bubbleMenu = this.transform.parent.GetComponent<NGUIBubbleMenu>();
			if (bubbleMenu != null)
			{
				bubbleMenu.Resize();
			}
		}
	}

	public UILabel label;

	public Transform arrow;

	private Vector2 lastSize;
}
