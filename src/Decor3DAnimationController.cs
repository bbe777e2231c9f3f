/*
 * Clickable 3D decoration driving the Animation on `targetObject`. Click handling and handler
 * subscription work as for the 2D decoration. At start it applies `_speed` and `_loop` to the
 * default clip and stops it. Each frame, before the base update, a clip that has ended or has zero
 * speed while not paused is treated as stopped.
 */
using UnityEngine;

public class Decor3DAnimationController : _3DAnimationController
{
    public float _speed = 1;
    public bool _loop = false;
    public MouseDispatcher _inputDispatcher;
    private bool _handlersWereAdded = false;
    Animation _anim;


    public MouseDispatcher inputDispatcher
    {
        get
        {
            if (_inputDispatcher == null)
            {
                _inputDispatcher = GetComponent<MouseDispatcher>();
            }

            return _inputDispatcher;
        }
    }

    private void _Handlers(bool addHandlers)
    {
        if (addHandlers == _handlersWereAdded || inputDispatcher == null)
        {
            return;
        }

        if (addHandlers)
        {
            inputDispatcher.onClick += ClickHandler;
        }
        else
        {
            inputDispatcher.onClick -= ClickHandler;
        }
        _handlersWereAdded = addHandlers;
    }

    private void ClickHandler(int mBtnIndex)
    {
        if (_loop)
        {
            if (_isPlaying) StopAnimation();
            else PlayAnimation();
        }
        else
        {
            if (!_isPlaying)
            {
                PlayAnimation();
            }
        }
    }

    protected override void _Awake()
    {
        base._Awake();
        _Handlers(true);
    }

    protected override void _Start()
    {
        base._Start();
        _anim = targetObject.animation;
        // Speed and wrap mode are set only on the default clip; with `_loop` false the clip plays
        // once.
        _anim[_anim.clip.name].speed = _speed;
        _anim.wrapMode = _loop ? WrapMode.Loop : WrapMode.Once;
        StopAnimation();
    }

    protected override void Update()
    {
        // A clip that is not paused yet has speed 0 or is no longer playing counts as stopped, and
        // `StopAnimation` is called every frame while that holds.
        _isStopped = !_wasPaused && (_anim[_anim.clip.name].speed == 0 || !_anim.isPlaying);
        if (_isStopped)
        {
            StopAnimation();
        }
        base.Update();
    }

    protected override void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }
}
