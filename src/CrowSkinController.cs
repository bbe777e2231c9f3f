/*
 * Turns the crow's head toward a watched object by freezing a head-rotation clip at a chosen time
 * instead of rotating transforms. StartWatch copies the body's pose onto a helper transform and
 * stops the clips. Each Update while watching turns the helper toward the target, maps its yaw
 * relative to the body to a clip time, and holds the clip there.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowSkinController : MonoBehaviour {

	const float minAnimationAngle = 30f;
	const float maxAnimationAngle = 330f;

	bool watchMode;
	GameObject target;
	Animation animationController;
	Vector3 targetedWatchRotation;
	Vector3 defaultWatchRotation;
	Transform copyCrow;

	Dictionary<CrowAnimationType, CrowAnimationSettings> animationData;
	string rotateAnimationName;

	public static CrowSkinController Instance;

	void Awake() {
		Instance = this;
	}

	void Start () {
		copyCrow = new GameObject().transform;
		animationController = GetComponentInChildren<Animation>();
		rotateAnimationName =  GetComponent<PetCrow>().animationData[CrowAnimationType.ROTATE_HEAD].GetAnimationName();
	}

	public void StartWatch (GameObject target) {
		copyCrow.transform.position = animationController.transform.position;
		copyCrow.transform.rotation = animationController.transform.rotation;
		watchMode = true;
		this.target = target;
		animationController.Stop();
	}

	public void StopWatch () {
		watchMode = false;
	}

	void Update () {
		if (!watchMode)
			return;

		// Read before LookAt, so the yaw used is the one aimed on the previous frame. On the first
		// frame it is the copied starting rotation.
		targetedWatchRotation = copyCrow.rotation.eulerAngles;
		copyCrow.LookAt(target.transform);
		defaultWatchRotation = animationController.transform.rotation.eulerAngles;
		// A target straight ahead gives 180 and one straight behind gives 0. A relative yaw of 90
		// becomes -90 and wraps to 270.
		float angle = ClampAngle(Mathf.Repeat(targetedWatchRotation.y - defaultWatchRotation.y - 180f, 360f));
		float frame = GetAnimationFrame(angle);
		animationController.Play(rotateAnimationName);
		animationController[rotateAnimationName].time = frame;
		animationController[rotateAnimationName].speed = 0f;
	}

	float ClampAngle(float angle) {
		if (angle < 0f)  angle = 360f + angle;
		if (angle > 360f) angle %= 360f;
		return angle;
	}
	
	float GetAnimationFrame(float angle) {
		const float animationLength = 2f;
		const float animationAngle = maxAnimationAngle - minAnimationAngle;

		float angleInsideDiapasone = Mathf.Clamp(angle, minAnimationAngle, maxAnimationAngle);
		// Maps the clamped range 30 to 330 linearly onto 0 to 2 seconds of the clip. For example,
		// 180 gives 150/300*2 = 1 second, and anything under 30 gives 0.
		return (angleInsideDiapasone - minAnimationAngle) / animationAngle * animationLength;
	}
}
