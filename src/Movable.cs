/*
 * Moves an object toward a target along a straight ground path with an optional vertical arc,
 * driven by target and abort events from a MovementController. A target change stores the goal and
 * clears _isDiffInited. The next update while _targetUpdated is set runs _InitDiff to compute
 * start, direction, travel time and launch velocity, then _Move advances by elapsed time and, on
 * arrival, calls _Arrived. Z is derived from y unless freezeZ pins it, and movement state goes
 * through the scene memento so a move resumes after loading. AutoDestroy, also here, destroys its
 * GameObject after a countdown.
 */
using UnityEngine;

[RequireComponent(typeof (ZOrder))]
public class Movable : BaseBehaviour
{
    public MovementController _movementController;
    public float acceleration;
    public float speed = 1f;
    public float startHeight;
    public Transform shadow;
    public bool freezeZ;
    public float frozenZ;
    
    protected bool _freeze;
    protected bool _isDiffInited;
    protected float _step = 1;
    protected Vector3 _pos;
    protected Vector3 _target = Vector3.zero;
    protected Vector3 _currentTarget;
    protected Vector3 _diff;
    protected float _angle;
    protected Vector3 _start;
    protected float _movingTime;
    /// <summary>
    /// Gates _Update: set by a target change, cleared on arrival or abort.
    /// </summary>
    protected bool _targetUpdated;
    protected float _distance;
    /// <summary>
    /// Planned travel time, the 2D distance divided by speed.
    /// </summary>
    protected float _distanceTime;
    /// <summary>
    /// Initial vertical velocity chosen in _InitDiff so the arc ends at zero height.
    /// </summary>
    protected float _vy0;
    protected float _cosA;
    protected float _sinA;
    protected bool _controlDistanceTime = true;

    #region Properties
    public bool freeze
    {
        get { return _freeze; }
        set { _freeze = value; }
    }

    /// <summary>
    /// Resolved lazily from _GetMovementController on first access; subclasses override that method
    /// to pick another controller.
    /// </summary>
    public MovementController movementController
    {
        get
        {
            if (_movementController == null)
            {
                _movementController = _GetMovementController();
            }
            return _movementController;
        }
    }
    #endregion

    #region Memento
    private const string FLOAT_SPEED = "speed";
    private const string BOOL_IS_DIFF_INITED = "_isDiffInited";
    private const string VECTOR3_CURERNT_TARGET = "_currentTarget";
    private const string VECTOR3_DIFF = "_diff";
    private const string FLOAT_ANGLE = "_angle";
    private const string FLOAT_STEP = "_step";
    private const string VECTOR3_TARGET = "_target";
    private const string BOOL_TARGET_UPDATED = "_targetUpdated";

    /// <summary>
    /// Restores the mid-move state written by _OnSaveScene under the same keys.
    /// </summary>
    protected override void _OnLoadScene(Service.MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);

        speed = mementoComponent.GetFieldValue<float>(FLOAT_SPEED);
        _isDiffInited = mementoComponent.GetFieldValue<bool>(BOOL_IS_DIFF_INITED);
        // The vectors are saved as float[].
        _currentTarget = _currentTarget.ToVector3(mementoComponent.GetFieldValue<float[]>(VECTOR3_CURERNT_TARGET));
        _diff = _diff.ToVector3(mementoComponent.GetFieldValue<float[]>(VECTOR3_DIFF));
        _angle = mementoComponent.GetFieldValue<float>(FLOAT_ANGLE);
        _step = mementoComponent.GetFieldValue<float>(FLOAT_STEP);
        _target = _target.ToVector3(mementoComponent.GetFieldValue<float[]>(VECTOR3_TARGET));
        _targetUpdated = mementoComponent.GetFieldValue<bool>(BOOL_TARGET_UPDATED);
    }

    protected override void _OnSaveScene(Service.MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(FLOAT_SPEED, speed);
        mementoComponent.AddField(BOOL_IS_DIFF_INITED, _isDiffInited);
        mementoComponent.AddField(VECTOR3_CURERNT_TARGET, _currentTarget.ToArray());
        mementoComponent.AddField(VECTOR3_DIFF, _diff.ToArray());
        mementoComponent.AddField(FLOAT_ANGLE, _angle);
        mementoComponent.AddField(FLOAT_STEP, _step);
        mementoComponent.AddField(VECTOR3_TARGET, _target.ToArray());
        mementoComponent.AddField(BOOL_TARGET_UPDATED, _targetUpdated);
    }

    #endregion

    #region Handlers

    /// <summary>
    /// Both the incoming and stored targets get z = y + depth, so Equals compares them alike, and
    /// with freezeZ both take frozenZ. _targetUpdated is set even when the target is unchanged. The
    /// goal is stored and the trajectory recomputed only when the game mode allows it and the
    /// target differs.
    /// </summary>
    protected virtual void _TargetChangedHandler(Vector3 target)
    {
        target.z = target.y + depth;
        _target.z = _target.y + depth;
        _targetUpdated = true;
        if (freezeZ)
        {
            _target.z = target.z = frozenZ;
        }
        if (_IsAllowedGameMode() && !_target.Equals(target))
        {
            _target = target;
            _isDiffInited = false;
        }
    }

    protected virtual void _AbortMovementHandler()
    {
        _targetUpdated = false;
        StopAnimation();
        _isDiffInited = false;
    }

    #endregion

    protected virtual MovementController _GetMovementController()
    {
        return gameObject.GetComponentInChildren<MovementController>();
    }

    #region Update

    /// <summary>
    /// Recomputes the trajectory if a target change made it stale, then advances one frame; a
    /// frozen mover does neither.
    /// </summary>
    protected virtual void _DoAllowedUpdate()
    {
        if (_freeze)
        {
            return;
        }
        _InitDiff();
        _Move();
    }

    protected virtual void _Move()
    {
        _pos = cachedTransform.position;
        _pos.z = _pos.y;
        if (freezeZ)
        {
            _pos.z = frozenZ;
        }
        // v is the speed needed to cover the remaining distance within this frame; if speed is at
        // least that, the target is reached now. For example, 0.5 units left in a 0.02 s frame
        // needs 25, so a speed of 30 arrives.
        float dist = Vector3.Distance(_currentTarget, _pos);
        float v = dist / Time.deltaTime;
        _movingTime += Time.deltaTime;
        if (v <= speed || 
            (_controlDistanceTime && _distanceTime <= _movingTime))
        {
            // Once the planned time has run out, the step is evaluated at exactly _distanceTime
            // and the position is snapped to the target, discarding any overshoot from a long
            // frame.
            if (_controlDistanceTime && (_distanceTime < _movingTime))
            {
                _DoStep(_diff, _distanceTime);
                _target.z = _target.y + depth;
                if (freezeZ)
                {
                    _target.z = frozenZ;
                }
                cachedTransform.position = _target;
            }
            else
            {
                _DoStep(_diff, _movingTime);
            }
            // Clearing both flags stops _Update from moving again until a new target comes in.
            _targetUpdated = false;
            _isDiffInited = false;
            PauseAnimation();
            _Arrived();
        }
        else
        {
            _DoStep(_diff, _movingTime);
            if (wasPaused)
            {
                UnpauseAnimation();
            }
            else
            {
                PlayAnimation(System.Convert.ToInt32(_angle), true);
            }
        }
    }

    #endregion

    /// <summary>
    /// Runs once per target. Distance is measured in 2D, so z does not change the travel time.
    /// </summary>
    protected void _InitDiff()
    {
        if (!_isDiffInited)
        {
            _pos = cachedTransform.position;
            _pos.z = _pos.y;
            if (freezeZ)
            {
                _pos.z = frozenZ;
            }
            _movingTime = 0f;
            _distanceTime = 0f;
            _start = _pos;
            if (freezeZ)
            {
                _target.z = frozenZ;
            }
            _currentTarget = _target;
            _currentTarget.z = _currentTarget.y;
            _distance = Vector2.Distance(_start, _currentTarget);
            _distanceTime = _distance / speed;
            _diff = (_currentTarget - _pos);
            if (_diff.magnitude != 0)
            {
                // Normalised so _diff is a unit direction; a zero vector, when already at the
                // target, is left as is.
                _diff /= _diff.magnitude;
            }
            _isDiffInited = true;
            _angle = Mathf.Atan2(_diff.y, _diff.x);
            _cosA = Mathf.Cos(_angle);
            _sinA = Mathf.Sin(_angle);
            if (_distanceTime == 0f)
            {
                _vy0 = 0f;
            }
            else
            {
                // Picks v0 so that y0 + v0*T + a*T*T/2 equals 0 at T = _distanceTime, landing the
                // arc at ground level on arrival. For startHeight 10, acceleration 20 and T = 1:
                // v0 = -(10 + 10) = -20, and 10 - 20 + 10 = 0.
                _vy0 = -(startHeight / _distanceTime + acceleration * _distanceTime / 2f);
            }
            if (shadow != null)
            {
                shadow.renderer.enabled = true;
            }
            // Radians to degrees in the range 0 to 360; atan2(-1, 0) gives -90, stored as 270.
            _angle *= (float)(180.0 / Mathf.PI);
            if (_angle < 0)
            {
                _angle = 360 + _angle;
            }

            _movementController.previousAngle = _angle;
        }
    }

    #region Runtime overrides

    protected virtual void _Arrived()
    {
        if (shadow != null)
        {
            shadow.localPosition = Vector3.zero;
            shadow.renderer.enabled = false;
        }
        _movementController.OnArrived();
    }

    /// <summary>
    /// The shadow follows the flat path with no arc, at a z offset of 100 + depth, while the object
    /// itself follows the arc.
    /// </summary>
    protected void _DoStep(Vector3 diff, float t)
    {
        if (shadow != null)
        {
            shadow.position = _start + _FPhy(t, 0f, 0f, 0f, 100f + depth);
        }
        Vector3 pos = _start + _FPhy(t, acceleration, _vy0, startHeight, depth);
        if (freezeZ)
        {
            pos.z = frozenZ;
        }
        cachedTransform.position = pos;
    }

    /// <summary>
    /// Offset from _start after t seconds: s = t * speed along the direction, with the vertical arc
    /// term added to y and z following y plus zOffset.
    /// </summary>
    protected virtual Vector3 _FPhy(float t, float a, float v0, float y0, float zOffset)
    {
        float s = t * speed;
        float yOffset = y0 + v0 * t + a * t * t / 2f;
        float x = s * _cosA;
        float y = yOffset + s * _sinA;
        return new Vector3(x, y, y + zOffset);
    }

    protected override void _Start()
    {
        base._Start();
        // _target starts at the current position, so the first target change compares against
        // where the object stands.
        _target = cachedTransform.position;
        if (movementController != null)
        {
            _movementController.onTargetChanged += _TargetChangedHandler;
            _movementController.onAbortMovement += _AbortMovementHandler;
        }
    }

    protected override void _Update()
    {
        if (_targetUpdated)
        {
            _DoAllowedUpdate();
        }
    }

    protected override void _OnDestroy()
    {
        if (movementController != null)
        {
            _movementController.onTargetChanged -= _TargetChangedHandler;
            _movementController.onAbortMovement -= _AbortMovementHandler;
        }
        base._OnDestroy();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        if (_movementController == null)
        {
            _movementController = _GetMovementController();
        }
    }

    /// <summary>
    /// Subscribes to the controller found in LinkStageInit, so this stage relies on that one having
    /// run first.
    /// </summary>
    public override void HandlersStageInit()
    {
        base.HandlersStageInit();
        _movementController.onTargetChanged += _TargetChangedHandler;
        _movementController.onAbortMovement += _AbortMovementHandler;
    }

    public override void ComponentStageInit()
    {
        base.ComponentStageInit();
        _target = cachedTransform.position;
    }
    #endregion
}

/// <summary>
/// Counts time down by frame time, then destroys its GameObject. With time at zero or below the
/// loop never runs, so the object is destroyed on the coroutine's first run, which starts from
/// Awake.
/// </summary>
class AutoDestroy : MonoBehaviour
{
    public float time = 0f;

    void Awake()
    {
        StartCoroutine("Timer");
    }

    System.Collections.IEnumerator Timer()
    {
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return 0;
        }
        Destroy(this.gameObject);
    }
}
