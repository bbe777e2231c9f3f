/*
 * Adds rotation control to field movement. Each new target first aborts the current rotation and
 * then passes the target to rotationController. Aborting movement also aborts rotation, and so
 * does arrival, which is observed through the movement controller's onArrived event subscribed in
 * _Start. With no rotationController, the overrides only pass through to FieldMovable.
 */
using UnityEngine;

public class FieldRotatableMavable : FieldMovable
{

    public RotationController rotationController;
    protected override void _TargetChangedHandler(Vector3 target)
    {
        if (rotationController != null)
        {
            rotationController.FireAbortRotation("[FieldRatationMovable.TargetChangedHandler] AbortRotation");
            rotationController.FireTargetChanged(target, "[FieldRatationMovable.TargetChangedHandler] TargetChangedHandler");
        }
        base._TargetChangedHandler(target);
    }

    protected override void _AbortMovementHandler()
    {
        if (rotationController != null)
        {
            rotationController.FireAbortRotation("[FieldRatationMovable._Arrived] AbortRotation");
        }
        
        base._AbortMovementHandler();
    }

    private void _ArrivedHandler()
    {
        if (rotationController != null)
        {
            rotationController.FireAbortRotation("[FieldRatationMovable._ArrivedHandler] AbortRotation");
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    #region Runtime overrides

    protected override void _Start()
    {
        base._Start();
        _movementController.onArrived += _ArrivedHandler;
    }

    #endregion
}
