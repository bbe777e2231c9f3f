/*
 * Dispatches rotation events to the handlers stored in three delegate properties, through the
 * inherited _DispatchEvent under a handler name. When the caller passes none, the name defaults to
 * one prefixed with RotationController. FireTargetChanged also turns a world target into a
 * whole-degree z rotation measured from this object's position.
 */
using UnityEngine;

public class RotationController : EventDispatcher
{
	public Transform target;
	
	public delegate void TargetChangedHandler(Vector3 target);
	protected event TargetChangedHandler _onTargetChanged;
	/// <summary>
	/// Setting this property replaces every existing subscriber instead of adding one.
	/// </summary>
	public TargetChangedHandler onTargetChanged
	{
		get { return _onTargetChanged; }
		set { _onTargetChanged = value; }
	}
	public delegate void AbortRotationHandler();
	protected event AbortRotationHandler _onAbortRotation;
	public AbortRotationHandler onAbortRotation
	{
		get { return _onAbortRotation; }
		set { _onAbortRotation = value; }
	}
	public delegate void ArrivedHandler();
	protected event ArrivedHandler _onArrived;
	public ArrivedHandler onArrived
	{
		get { return _onArrived; }
		set { _onArrived = value; }
    }

    public void FireTargetChanged(Vector3 target, string dispatcherHandlerName)
    {
        if (dispatcherHandlerName == null || dispatcherHandlerName == string.Empty)
        {
            dispatcherHandlerName = "RotationController.OnTargetChanged";
        }
        // Only x and y of the offset are used, so the angle lies in the XY plane.
        Vector3 targetPos = target - cachedTransform.position;
        Vector2 ab_ = new Vector2(targetPos.x, targetPos.y);
        float angle = Vector2.Angle(new Vector2(1.0f, 0.0f), ab_);
        // Vector2.Angle is unsigned (0–180), so targets below the x axis are negated and then
        // wrapped into 0–360. For example, an offset of (-1,-1) gives 135, then -135, then 225,
        // and an offset of (0,-1) gives 270.
        if ((ab_.x < 0.0f && ab_.y < 0.0f) || ab_.x >= 0.0f && ab_.y <= 0.0f)
        {
            angle = -angle;
        }
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }
        // Rounding can turn a value just under 360, such as 359.6, into 360.
        angle = Mathf.Round(angle);
        var euler = new Vector3(0.0f, 0.0f, angle);
        // The rotation is passed to the handlers as one boxed Vector3 argument.
        _DispatchEvent(_onTargetChanged, new object[] { euler }, dispatcherHandlerName);
    }

    public void FireAbortRotation(string dispatcherHandlerName)
    {
        if (dispatcherHandlerName == null || dispatcherHandlerName == string.Empty)
        {
            dispatcherHandlerName = "RotationController.OnAbortRotation";
        }
        _DispatchEvent(_onAbortRotation, null, dispatcherHandlerName);
    }
	
	public void FireArrived(string dispatcherHandlerName)
	{
		if(dispatcherHandlerName == null || dispatcherHandlerName == string.Empty)
		{
			dispatcherHandlerName = "RotationController.OnArrived";
		}
		_DispatchEvent(_onArrived, null, dispatcherHandlerName);
	}
	
	public virtual void OnArrived()
	{
		FireArrived("RotationController.OnArrived");
	}
	
	public virtual void ResetState()
	{
	}
}
