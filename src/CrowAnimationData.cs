/*
 * Serializable inspector data that pairs a crow animation type with its settings: an animation
 * clip and a playback speed that defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class CrowAnimationSettings {

	[SerializeField]
	AnimationClip animationClip;
	[SerializeField]
	float speed = 1f;

	public AnimationClip GetAnimationClip () {
		return animationClip;
	}

	public string GetAnimationName () {
		// Reads the clip's name, so a clip must be assigned.
		return animationClip.name;
	}

	public float GetSpeed () {
		return speed;
	}

}

[System.Serializable]
public class CrowAnimationData  {

	[SerializeField]
	CrowAnimationType type;

	[SerializeField]
	CrowAnimationSettings settings;

	public CrowAnimationType GetAnimationType () {
		return type;
	}

	public CrowAnimationSettings GetSettings () {
		return settings;
	}
}
