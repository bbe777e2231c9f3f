/*
 * Rotates targetObject about the axis from axisVertex to targetObject's position, driven by events
 * from a RotationController. A target change works out the shortest signed turn from currentAngle
 * to the target's z angle and a duration from speed. _Update then steps the rotation each frame
 * until that time has passed, snaps to the final rotation and calls OnArrived. An abort keeps only
 * the fraction of the turn already done and adds it to currentAngle. speed, _target and
 * _targetUpdated are written to and read from a MementoComponent on scene save and load.
 */
using UnityEngine;
using Service;

[RequireComponent(typeof(RotationController))]
public class Rotable : BaseBehaviour {
    //~const variables
    private const string FLOAT_SPEED = "speed";

    private const string BOOL_IS_DIFF_INITED = "_isDiffInited";

    private const string VECTOR3_CURERNT_TARGET = "_currentTarget";
    private const string VECTOR3_DIFF = "_diff";

    private const string FLOAT_ANGLE = "_angle";
    private const string FLOAT_STEP = "_step";

    private const string VECTOR3_TARGET = "_target";
    private const string BOOL_TARGET_UPDATED = "_targetUpdated";

    //~public inspector variables
    public float speed = 100f;
    public Transform axisVertex;
    public Transform targetObject;
    public float currentAngle;

    //~private variables
    protected RotationController _rotationController;
    //~private inspector variables
    protected int _sign = 1;
    public Vector3 _target;
    protected Vector3 _axis;
    protected bool _targetUpdated = false;

    protected float _angle;
    protected Quaternion _targetRotation;
    protected Quaternion _startRotation;
    protected float _time;
    protected float _timeCounter;
    //~methods
    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);

        // Reads the same three keys that _OnSaveScene writes.
        speed = mementoComponent.GetFieldValue<float>(FLOAT_SPEED);
        _target = _target.ToVector3(mementoComponent.GetFieldValue<float[]>(VECTOR3_TARGET));
        _targetUpdated = mementoComponent.GetFieldValue<bool>(BOOL_TARGET_UPDATED);
    }
    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(FLOAT_SPEED, speed);
        mementoComponent.AddField(VECTOR3_TARGET, _target.ToArray());
        mementoComponent.AddField(BOOL_TARGET_UPDATED, _targetUpdated);
    }

    //~ Target Changed
    protected virtual void _TargetChangedHandler(Vector3 target) {
        //~ allow rotation, prevent same target specifing (where rotation isn't about to start)
        if (_IsAllowedGameMode() && !_target.Equals(target)) {
            _targetUpdated = true;
            //~ reset target angle
            _target = target;
            //~ parameters initing
            _angle = (_target.z - currentAngle);
            _sign = _angle > 0 ? 1 : -1;
            _angle *= _sign;
            if (_angle > 180f) {
                _angle = 360f - _angle;
                _sign = -_sign;
            }
            // The sign reverses the axis, so AngleAxis always gets a positive angle.
            _axis = (targetObject.position - axisVertex.position) * _sign;
            _startRotation = targetObject.rotation;
            _targetRotation = Quaternion.AngleAxis(_angle, _axis) * _startRotation;
            // At speed 100, a 20 degree turn lasts 0.2 seconds.
            _time = _angle / speed;
            _timeCounter = 0;

            #region isometric patch
            // patch
            Quaternion isometricAdjuster = new Quaternion(-0.2705981f, 0.6532815f, -0.2705981f, 0.6532815f);

            float isometric_sign = 1;
            // This angle comes from target.z alone, not from the difference to currentAngle.
            float isometric_angle = target.z;
            if (isometric_angle > 180f) {
                isometric_angle = 360f - isometric_angle;
                isometric_sign = -1;
            }
            Vector3 isometric_axis = (targetObject.position - axisVertex.position) * isometric_sign;
            Quaternion isometric_targetRotation = Quaternion.AngleAxis(isometric_angle, isometric_axis) * isometricAdjuster;

            // When any Euler component differs by more than 0.1 degrees, this second rotation
            // replaces _targetRotation.
            if (Mathf.Abs(_targetRotation.eulerAngles.x - isometric_targetRotation.eulerAngles.x) > 0.1f ||
                Mathf.Abs(_targetRotation.eulerAngles.y - isometric_targetRotation.eulerAngles.y) > 0.1f ||
                Mathf.Abs(_targetRotation.eulerAngles.z - isometric_targetRotation.eulerAngles.z) > 0.1f) {
                _targetRotation = isometric_targetRotation;
                Debug.Log("f");
            }
            #endregion
        } else {
            // Setting the target to the current rotation makes the next update end at once: it
            // sets currentAngle to the unchanged _target.z and calls OnArrived.
            _targetUpdated = true;
            _targetRotation = targetObject.rotation;
        }
    }
    protected virtual void _AbortRotationHandler() {
        //~ check availibility of rotation process
        if (!_targetUpdated)
            return;
        _targetUpdated = false;
        //~ currentAngle setup
        if (_time != 0)
            _angle *= _timeCounter / _time;
        // The turn is scaled by elapsed time: 20 degrees over 0.2 s aborted at 0.05 s keeps 5
        // degrees, so currentAngle 350 becomes 355. The angle is then wrapped into 0 up to but not
        // including 360.
        currentAngle += _sign * _angle;
        //~ contoller the same this check:
        if (currentAngle >= 360f)
            currentAngle -= 360f;
		else if (currentAngle < 0.0f)
			currentAngle += 360f;
        // Applies the partial turn from the starting rotation rather than from the current one.
        targetObject.rotation = Quaternion.AngleAxis(_angle, _axis) * _startRotation;
        // _target.z follows the stopped angle, so a later target change is measured from where the
        // rotation stopped.
        _target.z = currentAngle;
        //~ clean vars for futher using
        _time = 0;
        _timeCounter = 0;
        _angle = 0;
    }

    protected virtual RotationController _GetRotationController() {
        return gameObject.GetComponentInChildren<RotationController>();
    }
    protected virtual void _DoAllowedUpdate() {
        if (!_targetRotation.Equals(targetObject.rotation) && _timeCounter < _time) {
            // RotateTowards starts from _startRotation with a limit of speed times elapsed time,
            // so each frame's pose depends only on elapsed time.
            targetObject.rotation = Quaternion.RotateTowards(_startRotation, _targetRotation, speed * _timeCounter);
        } else {
            _targetUpdated = false;
            targetObject.rotation = _targetRotation;
            currentAngle = _target.z;
            _rotationController.OnArrived();
        }
        // The counter advances after the step, so the first frame of a turn uses time 0 and does
        // not move.
        _timeCounter += Time.deltaTime;
    }
    //~ Mono Behaviour methods
    protected override void _Start() {
        base._Start();
        // Both Start and ComponentStageInit set the target from the local rotation's Euler angles.
        _target = targetObject.localRotation.eulerAngles;
        _rotationController = _GetRotationController();
        _rotationController.onTargetChanged += _TargetChangedHandler;
        _rotationController.onAbortRotation += _AbortRotationHandler;
    }
    protected override void _Update() {
        if (_targetUpdated)
            _DoAllowedUpdate();
    }
    protected override void _OnDestroy() {
        // The guard covers destruction before Start or LinkStageInit has found the controller.
        if (_rotationController != null) {
            _rotationController.onTargetChanged -= _TargetChangedHandler;
            _rotationController.onAbortRotation -= _AbortRotationHandler;
        }
        base._OnDestroy();
    }
    //~ IStage Initialization
    public override void LinkStageInit() {
        base.LinkStageInit();
        // LinkStageInit must run before HandlersStageInit, which subscribes through this
        // controller.
        _rotationController = _GetRotationController();
    }
    public override void HandlersStageInit() {
        base.HandlersStageInit();
        _rotationController.onTargetChanged += _TargetChangedHandler;
        _rotationController.onAbortRotation += _AbortRotationHandler;
    }
    public override void ComponentStageInit() {
        base.ComponentStageInit();
        _target = targetObject.localRotation.eulerAngles;
    }
}
