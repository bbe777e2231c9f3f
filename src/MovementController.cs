using System.Collections;
using UnityEngine;

/// <summary>
/// Announces where its object should go; a Movable on the object listens, does the moving and
/// reports back through OnArrived. The same event shape as RotationController, for movement.
/// </summary>
public class MovementController : EventDispatcher
{
	public delegate void TargetChangedHandler(Vector3 target);
	protected event TargetChangedHandler _onTargetChanged;
	/// <summary>
	/// These properties expose the delegate itself, so assigning replaces every existing
	/// subscriber.
	/// </summary>
	public TargetChangedHandler onTargetChanged
	{
		get { return _onTargetChanged; }
		set { _onTargetChanged = value; }
	}
	public delegate void AbortMovementHandler();
	protected event AbortMovementHandler _onAbortMovement;
	public AbortMovementHandler onAbortMovement
	{
		get { return _onAbortMovement; }
		set { _onAbortMovement = value; }
	}
	public delegate void ArrivedHandler();
	protected event ArrivedHandler _onArrived;
	public ArrivedHandler onArrived
	{
		get { return _onArrived; }
		set { _onArrived = value; }
	}

	/// <summary>
	/// Heading of the last move in degrees, 0 to 360 from +X; the Movable writes it when a move
	/// starts.
	/// </summary>
	public float previousAngle;

	public void FireTargetChanged(Vector3 target, string dispatcherHandlerName)
	{
		_DispatchEvent(_onTargetChanged, new object[] { target }, dispatcherHandlerName);
	}

	/// <summary>
	/// Sends the target after time seconds instead of at once.
	/// </summary>
	public void FireTargetChangedInTime(Vector3 target, float time, string dispatcherHandlerName)
	{
		StartCoroutine(_FireTargetChangedInTime(target, time, dispatcherHandlerName));
	}

	public void FireAbortMovement(string dispatcherHandlerName)
	{
		_DispatchEvent(_onAbortMovement, null, dispatcherHandlerName);
	}

	public virtual void OnArrived()
	{
		_DispatchEvent(_onArrived, null, "MovementController.OnArrived");
	}

	private IEnumerator _FireTargetChangedInTime(Vector3 target, float time, string dispatcherHandlerName)
	{
		yield return new WaitForSeconds(time);
		FireTargetChanged(target, dispatcherHandlerName);
	}
}
