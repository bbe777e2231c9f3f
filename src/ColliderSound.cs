/*
 * Plays the configured sound through the game's sound manager when a click or hover message
 * matches the chosen trigger.
 */
using UnityEngine;

[AddComponentMenu("Sound/Collider Sound")]
public class ColliderSound : MonoBehaviour 
{
	public SoundTypes 					soundType;
	public UIButtonMessage.Trigger		trigger;
	public bool isMusic = false;

	void OnClick()
	{
		if(trigger != UIButtonMessage.Trigger.OnClick)
			return;

		if(Service.GameService.instance.soundManager != null)
			Service.GameService.instance.soundManager.PlayClip(soundType, isMusic);
	}

	void OnHover(bool isOver)
	{
		// OnHover arrives for both entering (true) and leaving (false), so each direction is
		// matched against its own trigger value.
		if(isOver && trigger != UIButtonMessage.Trigger.OnMouseOver)
			return;
		if(!isOver && trigger != UIButtonMessage.Trigger.OnMouseOut)
			return;

		if(Service.GameService.instance.soundManager != null)
			Service.GameService.instance.soundManager.PlayClip(soundType, isMusic);
	}
}
