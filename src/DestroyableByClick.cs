/*
 * Removes the object when it is clicked, but only in an allowed game mode.
 */
using UnityEngine;

public class DestroyableByClick : BaseBehaviour
{
	public DestroyableByClick ()
	{
	}
	
	private void OnMouseUpAsButton ()
	{
		if (_IsAllowedGameMode ()) {
			PlayAnimation ("destroy", false, 1f);
			Destroy(gameObject);
		}
	}
}
