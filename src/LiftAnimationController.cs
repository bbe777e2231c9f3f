/*
 * Relays three lift animation events (begin, middle and end) to handlers assigned from outside,
 * passing the lift's GameObject. Play starts the object's legacy Animation component.
 */
using UnityEngine;

public class LiftAnimationController : MonoBehaviour
{
	public delegate void AnimationHandler(GameObject goLift);
	
	private LiftDataModel _model;
	private event AnimationHandler _onBeginAnimation;
	private event AnimationHandler _onMiddleAnimation;
	private event AnimationHandler _onEndAnimation;
	public LiftDataModel model {
		get { return _model; }
		set { _model = value; }
	}
	/// <summary>
	/// Assigning through these properties replaces the stored delegate, so any handler already
	/// there is dropped rather than added to.
	/// </summary>
	public AnimationHandler onBeginAnimation {
		get {
			return _onBeginAnimation;
		}
		set {
			_onBeginAnimation = value;
		}
	}
	public AnimationHandler onMiddleAnimation {
		get {
			return _onMiddleAnimation;
		}
		set {
			_onMiddleAnimation = value;
		}
	}
	public AnimationHandler onEndAnimation {
		get {
			return _onEndAnimation;
		}
		set {
			_onEndAnimation = value;
		}
	}
	
	public void OnBeginAnimation() {
		_FireAnimationEvent(_onBeginAnimation);
	}
	
	public void OnMiddleAnimation() {
		_FireAnimationEvent(_onMiddleAnimation);
	}
	
	public void OnEndAnimation() {
		_FireAnimationEvent(_onEndAnimation);
	}
	
	public void Play() {
		animation.Play();
	}
	
	/// <summary>
	/// When no handler is set, the event is silently skipped.
	/// </summary>
	private void _FireAnimationEvent(AnimationHandler handler) {
		if (handler != null) {
			handler(gameObject);
		}
	}
}
