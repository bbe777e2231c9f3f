/*
 * Clickable 2D decoration. On awake it subscribes to `onClick` of a `MouseDispatcher`, taken from
 * the same object when none is assigned, and it unsubscribes on destroy. A click toggles play and
 * stop when `_loop` is set, otherwise it only starts playback when not already playing. `_Start`
 * stops the animation so the decoration starts still.
 */
using UnityEngine;

public class Decor2DAnimationController : TK2DAnimationController
{
    public bool _loop = false;
    public MouseDispatcher _inputDispatcher;

    private bool _handlersWereAdded = false;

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
        // `_handlersWereAdded` prevents adding the handler twice or removing one that was never
        // added.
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
        if(_loop)
        {
            if(_isPlaying) StopAnimation();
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
        StopAnimation();
    }

    protected override void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }
}
