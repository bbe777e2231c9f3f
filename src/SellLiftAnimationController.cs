/*
 * Turns five parameterless callback methods into delegate calls that other components can
 * subscribe to. Nothing in this class calls these private methods. Each one forwards to its
 * delegate, and _FireAnimationEvent skips the call when nothing is subscribed.
 */
using UnityEngine;

public class SellLiftAnimationController : MonoBehaviour
{
    public delegate void AnimationHandler();

    private event AnimationHandler _onBeginAnimation;

    private event AnimationHandler _onEndAnimation;

    private event AnimationHandler _onMiddleAnimation;

    private event AnimationHandler _onHalfReturnAnimation;

    private event AnimationHandler _onReturnAnimation;

    /// <summary>
    /// Each property exposes its backing event as a plain delegate, so += works through get and
    /// set. Assigning a delegate replaces every existing subscriber.
    /// </summary>
    public AnimationHandler onBeginAnimation
    {
        get
        {
            return _onBeginAnimation;
        }

        set
        {
            _onBeginAnimation = value;
        }
    }

    public AnimationHandler onEndAnimation
    {
        get
        {
            return _onEndAnimation;
        }

        set
        {
            _onEndAnimation = value;
        }
    }

    public AnimationHandler onMiddleAnimation
    {
        get
        {
            return _onMiddleAnimation;
        }

        set
        {
            _onMiddleAnimation = value;
        }
    }

    public AnimationHandler onHalfReturnAnimation
    {
        get
        {
            return _onHalfReturnAnimation;
        }

        set
        {
            _onHalfReturnAnimation = value;
        }
    }

    public AnimationHandler onReturnAnimation
    {
        get
        {
            return _onReturnAnimation;
        }

        set
        {
            _onReturnAnimation = value;
        }
    }

    private void OnBeginAnimation()
    {
        _FireAnimationEvent(_onBeginAnimation);
    }

    private void OnEndAnimation()
    {
        _FireAnimationEvent(_onEndAnimation);
    }

    private void OnMiddleAnimation()
    {
        _FireAnimationEvent(_onMiddleAnimation);
    }

    private void OnHalfReturnAnimation()
    {
        _FireAnimationEvent(_onHalfReturnAnimation);
    }

    private void OnReturnAnimation()
    {
        _FireAnimationEvent(_onReturnAnimation);
    }

    /// <summary>
    /// A null handler means there are no subscribers, so nothing is called.
    /// </summary>
    private void _FireAnimationEvent(AnimationHandler handler)
    {
        if (handler != null)
        {
            handler();
        }
    }
}
