/*
 * Scrolls a shop shelf one slot left or right: it moves the shelf cursor, then slides the shelf's
 * draggable panel by sliderStep times scaleFactor. A coroutine spreads the slide over a fixed 0.2
 * seconds, a little each frame, and _scrolling stays set while it runs.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Game/Guis/Controllers/Scroll Controller")]
[System.Serializable]
public class ScrollController : MonoBehaviour
{
	public ShopShelf shelf;
	
	public float sliderStep = 129f;
	
	public UIButtonDisabled buttonLeft;
	public UIButtonDisabled buttonRight;
	
	private bool _scrolling = false;
	
	public float scaleFactor = 1f;
	
	public float durationInSeconds = 0.2f;

	private void OnForwardScroll()
	{
		if (shelf == null)
		{
			return;
		}

		this.shelf.cursor++;

		this._ScrollReposition(new Vector3(-sliderStep * scaleFactor, 0f, 0f));
	}

	private void OnBackwardScroll()
	{
		if (shelf == null)
		{
			return;
		}

		this.shelf.cursor--;

		this._ScrollReposition(new Vector3(sliderStep * scaleFactor, 0f, 0f));
	}

	private void _ScrollReposition(Vector3 delta)
	{
		this._scrolling = true;
		this.StartCoroutine(this._Scrolling(delta));
	}

	private IEnumerator _Scrolling(Vector3 delta)
	{
		// Speed is the full shift over 0.2 s, and the last frame is clamped to the time left, so
		// the moves add up to the whole delta, -129 in total at scale 1.
		float speed = delta.x / 0.2f;
		float timeCounter = 0.2f;
		float deltaTime = 0f;

		while (timeCounter > 0f)
		{
			deltaTime  = Time.deltaTime;
			if (deltaTime > timeCounter)
			{
				deltaTime = timeCounter;
			}

			timeCounter -= deltaTime;

			delta.x = speed * deltaTime;

			shelf.uiDraggablePanel.MoveRelative(delta);
			yield return null;
		}

		this._scrolling = false;
	}
}
