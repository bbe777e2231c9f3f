/*
 * Plays a roof-to-roof transition: Play finds the first child of the centre roof and of the target
 * side roof, starts their paired clips together with this object's own r2r clip, and two
 * coroutines then drive one shared speed for all three clips. _Acceleration raises the speed to
 * baseSpeed, holds it for a computed cruise time, then starts _Slowdown, which lowers it toward
 * endSpeed until the accumulated _time reaches baseTime; _time sums delta time weighted by speed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class R2RSettings {
    public float startSpeed = 1f;
    public float baseSpeed = 3f;
    public float endSpeed = 1f;
    public float acceleration = 2f;
    public float baseTime = 4f;
}

public class R2RController : MonoBehaviour {
    public R2RSettings settings;

    public Transform centerRoof;
    public Transform leftRoof;
    public Transform rightRoof;

    private Transform cRoof;
    private Transform lRoof;
    private Transform rRoof;

    private AnimationState _center2;
    private AnimationState _2center;
    private AnimationState _r2r;

    private float _speed;
    private float _t1;
    private float _t2;
    private float _t3;
    private float _time;

    public void Play(R2RDirectionTypes direction) {
        // Stops any running ramp first, so a new Play restarts from startSpeed; it returns early
        // if the centre roof or the target-side roof has no child.
        _Init();
        if (cRoof == null) {
            return;
        }
        switch (direction) {
            case R2RDirectionTypes.Right: {
                if (rRoof == null) {
                    return;
                }

                var centerLeftAnimationName = "center-left";
                var rightCenterAnimationName = "right-center";

                var r2rAnimationName = "r2r.right";

                _speed = settings.startSpeed;

                _center2 = cRoof.animation[centerLeftAnimationName];
                _center2.speed = _speed;
                _2center = rRoof.animation[rightCenterAnimationName];
                _2center.speed = _speed;

                _r2r = animation[r2rAnimationName];
                _r2r.speed = _speed;

                cRoof.animation.Play(centerLeftAnimationName);
                rRoof.animation.Play(rightCenterAnimationName);
                animation.Play(r2rAnimationName);
                break;
            }
            case R2RDirectionTypes.Left: {
                if (lRoof == null) {
                    return;
                }

                var centerRightAnimationName = "center-right";
                var leftCenterAnimationName = "left-center";

                var r2rAnimationName = "r2r.left";

                _speed = settings.startSpeed;

                _center2 = cRoof.animation[centerRightAnimationName];
                _center2.speed = _speed;
                _2center = lRoof.animation[leftCenterAnimationName];
                _2center.speed = _speed;

                _r2r = animation[r2rAnimationName];
                _r2r.speed = _speed;

                cRoof.animation.Play(centerRightAnimationName);
                lRoof.animation.Play(leftCenterAnimationName);
                animation.Play(r2rAnimationName);
                break;
            }
        }
        _t1 = 0f;
        _t2 = 0f;
        _time = 0f;
        StartCoroutine("_Acceleration");
    }

    private IEnumerator _Acceleration() {
        while (_speed < settings.baseSpeed) {
            // _time grows by the speed before the update: starting at 1 with acceleration 2, one
            // 0.1 s frame adds 0.1 to _time and brings the speed to 1.2.
            _time += Time.deltaTime * _speed;

            _speed = _S(_speed, settings.acceleration, Time.deltaTime);
            _UpdateAnimationSpeed(_speed);

            yield return null;
        }

        // The last step can overshoot baseSpeed, so the clips are set to exactly baseSpeed.
        _UpdateAnimationSpeed(settings.baseSpeed);

        _t1 = _t2 = _time;
        // Cruise time: with baseTime 10 and about 2 accumulated while accelerating, _t3 = (10 - 2
        // - 2) / 3 = 2 seconds at baseSpeed 3; with the default baseTime 4 it comes out near zero,
        // and negatives clamp to 0.
        _t3 = settings.baseTime - _t1 - _t2;
        _t3 /= settings.baseSpeed;
        if (_t3 < 0f) {
            _t3 = 0f;
        }

        yield return new WaitForSeconds(_t3);

        // In the baseTime 10 example _time goes from 2 to 4 before _Slowdown starts.
        _time += _t3;

        StartCoroutine("_Slowdown");
    }

    private IEnumerator _Slowdown() {
        // Stops at whichever comes first, the speed falling to endSpeed or _time reaching
        // baseTime; the final speed can land slightly below endSpeed.
        while (_speed > settings.endSpeed && _time < settings.baseTime) {
            _time += Time.deltaTime * _speed;

            _speed = _S(_speed, -settings.acceleration, Time.deltaTime);
            _UpdateAnimationSpeed(_speed);

            yield return null;
        }
    }

    private void _UpdateAnimationSpeed(float speed) {
        _center2.speed = speed;
        _2center.speed = speed;
        _r2r.speed = speed;
    }

    private float _S(float currentSpeed, float acceleration, float t) {
        return currentSpeed + acceleration * t;
    }

    private void _Init() {
        StopAllCoroutines();
        _GetChild(centerRoof, out cRoof);
        _GetChild(leftRoof, out lRoof);
        _GetChild(rightRoof, out rRoof);
    }

    private void _GetChild(Transform parent, out Transform child) {
        // Null or childless parents give null, which Play treats as a missing roof.
        child = null;
        if (parent != null && parent.childCount > 0) {
            child = parent.GetChild(0);
        }
    }
}
