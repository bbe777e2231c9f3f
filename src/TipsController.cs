/*
 * Shows a hover tip for its GameObject. Hovering waits appearEnterTime, loads the tip prefab once,
 * positions the tip and its arrow through an optional layout controller, shows it, and then hides
 * it after autoDisappearEnterTime. Leaving hides the tip after disappearExitTime, while a press,
 * the start of a drag, or multi-action mode releases it at once. If a child controller is set,
 * hover and press go to it, and assigning a child to a controller that already has one passes the
 * value down the chain. _Awake gathers the model, input dispatcher and layout controller, and the
 * handlers are wired only in _Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TipsController : BaseBehaviour
{
    public string prefabName;
    public Transform parentObject;
    public MouseDispatcher inputDispatcher;

    protected GameObject _goTip;    //  object tips
    protected GOTips _cachedTips;   //   Object tips from prefab
    protected GODataModel _model;
    protected TipsController _childTipsController;
    protected TipsLayoutController _layoutController;

    /// <summary>
    /// Set by a press. _Update or the next hover releases the tip and clears it.
    /// </summary>
    protected bool _cancelTips;

    /// <summary>
    /// Loads the tips prefab through the resource manager on first access
    /// and attaches it to <see cref="parentObject"/>
    /// </summary>
    protected virtual GameObject goTip   //   imported tips
    {
        get
        {
            // Loaded only once. This first access also sets _cachedTips, so cachedTips stays null
            // until something reads goTip.
            if (_goTip == null)
            {
                _goTip = Service.ResourcesService.instance.resourceManager.LoadFromResources(this.prefabName) as GameObject;
                _goTip.transform.parent = this.parentObject;
                _goTip.transform.localPosition = Vector3.zero;
                _goTip.transform.localScale = Vector3.one;

                // When the parent's parent is mirrored to -1 on x, the tip is mirrored too, giving
                // a net x scale of 1.
                if (this.parentObject.parent.localScale.x == -1)
                {
                    _goTip.transform.localScale = new Vector3(-1, 1, 1);
                }

                _cachedTips = _goTip.GetComponent<GOTips>();
                // _model is set in _Awake, so goTip must not be read before then.
                _cachedTips.model = _model;
                _cachedTips.HideTips();

                // Captured before any sector flip is applied, so later ArrowScale products start
                // from the prefab's own scale.
                _cachedTips.baseArrowScale = _cachedTips.spriteArrow.transform.localScale;
            }

            return _goTip;
        }
    }

    public GODataModel model
    {
        get { return _model; }
    }

    public GOTips cachedTips
    {
        get { return _cachedTips; }
    }

    public TipsController childTipsController
    {
        get  { return _childTipsController; }

        set
        {
            // Assigning a controller to itself is ignored. When a child already exists, the value
            // is passed to that child, so it lands further down the chain instead of replacing the
            // child.
            if (this != value)
            {
                if(_childTipsController != null)
                {
                    _childTipsController.childTipsController = value;
                }
                else
                {
                    _childTipsController = value;
                }
            }
        }
    }

    public void HoverHandler(bool isOver)
    {
        // Multi-action mode suppresses tips and drops any pending one.
        if (Service.ActionsService.instance.multiactionController.isMultiaction)
        {
            _ReleaseTips();
            return;
        }

        if (this.childTipsController != null)
        {
            this.childTipsController.HoverHandler(isOver);
        }
        else
        {
            // isAllowedUpdate comes from the base class. When it is false, or a press cancel is
            // pending, hovering only releases the tip.
            if ((isAllowedUpdate == false) || (_cancelTips))
            {
                _cancelTips = false;
                _ReleaseTips();

                return;
            }

            if (isOver)
            {
                // No tip appears while the shared object is being dragged.
                if ((_sharedData != null) && _sharedData.dragging)
                {
                    return;
                }

                if (cachedTips != null && cachedTips.isShown)
                {
                    return;
                }

                // Restarting stops any running show, hide or auto-hide coroutine, so only one
                // timer path is active.
                base.StopAllCoroutines();
                base.StartCoroutine(this._ShowTips());
            }
            else
            {
                // cancel pending tips display

                base.StopAllCoroutines();

                // Only a visible tip is scheduled to hide, because a pending show was already
                // stopped above.
                if (_cachedTips != null && _cachedTips.isShown)
                {
                    base.StartCoroutine(this._HideTips());
                }
            }
        }
    }

    private void FastHoverHandler(bool isOver)
    {
        _ReleaseTips();
    }

    public void PressHandler(bool pressed, int mBtnIndex)
    {
        if (childTipsController != null)
        {
            childTipsController.PressHandler(pressed, mBtnIndex);
        }
        else if (isAllowedUpdate)
        {
            // Before the tip is loaded, a press only cancels a pending show.
            if (cachedTips == null)
            {
                StopAllCoroutines();
            }
            else if (cachedTips.isShown)
            {
                this._ReleaseTips();
            }

            // Set even when nothing was shown, so _Update releases again on the next frame.
            _cancelTips = true;
        }
    }

    protected override void OnResolveSharedData(SharedData sharedData)
    {
        // Unsubscribes from the previous shared data before switching, so drag events from an old
        // owner stop arriving.
        if (this._sharedData != null && this._sharedData.onDraggingChanged != null)
        {
            this._sharedData.onDraggingChanged -= this.OnDraggingChanged;
        }

        base.OnResolveSharedData(sharedData);

        if (sharedData != null)
        {
            // Also registers this controller as the shared data's tips controller.
            sharedData.onDraggingChanged += this.OnDraggingChanged;
            sharedData.tipsController = this;
        }
    }

    public void OnDraggingChanged(bool isDragging)
    {
        // Only a visible tip reacts, and the child is notified only in that case.
        if (isDragging && _cachedTips != null && _cachedTips.isShown)
        {
            this._ReleaseTips();

            if (_childTipsController != null)
            {
                _childTipsController.OnDraggingChanged(isDragging);
            }
        }
    }

    /// <summary>
    /// Loads the tips object
    /// </summary>
    public void _GetTips()
    {
        // Reading goTip loads and caches the prefab on the first call.
        if (this.goTip == null)
        {
            return;
        }
    }

    /// <summary>
    /// Hides the tips
    /// </summary>
    public void _ReleaseTips()
    {
        // Stops pending show and hide timers as well, so a delayed show cannot undo this release.
        base.StopAllCoroutines();
        _cancelTips = false;

        if (_cachedTips == null)
        {
            return;
        }

        _cachedTips.HideTips();
    }

    private IEnumerator _ShowTips()
    {
        // Waits appearEnterTime seconds, 1 by default.
        yield return base.StartCoroutine(this._Timer(0, this.appearEnterTime));

        _GetTips();

        // One frame passes between loading the tip and computing its layout.
        yield return null;
        if(this._layoutController != null)
        {
            TipsPosition pos = this._layoutController.CalculatePosition(this.cachedTips);

            if (pos != null)
            {
                // tipsPosition is added to the parent's world position. The arrow takes only x and
                // y from the layout and keeps its own z.
                Vector3 normalizedPosition = this.cachedTips.cachedTransform.parent.position + pos.tipsPosition;
                this.cachedTips.cachedTransform.position = normalizedPosition;

                normalizedPosition = this.cachedTips.spriteArrow.transform.localPosition;
                normalizedPosition.x = pos.arrowPosition.x;
                normalizedPosition.y = pos.arrowPosition.y;
                this.cachedTips.spriteArrow.transform.localPosition = normalizedPosition;

                // The sector's ±1 flips multiply the scale captured at load. For example, LeftTop
                // on a base of (20,30,1) gives (-20,-30,1).
                Vector3 arrowScale = TipsLayoutController.ArrowScale(pos.tipsSector);
                arrowScale.x *= cachedTips.baseArrowScale.x;
                arrowScale.y *= cachedTips.baseArrowScale.y;
                arrowScale.z *= cachedTips.baseArrowScale.z;
                this.cachedTips.spriteArrow.transform.localScale = arrowScale;
            }
        }

        // Shown even without a layout controller, at its current position.
        _cachedTips.ShowTips();

        // Not awaited, so the tip hides after autoDisappearEnterTime (20 s by default) unless a
        // later StopAllCoroutines cancels it.
        StartCoroutine(this._AutoHideTips());
    }

    private IEnumerator _HideTips()
    {
        yield return base.StartCoroutine(this._Timer(0, this.disappearExitTime));

        _ReleaseTips();
    }

    private IEnumerator _AutoHideTips()
    {
        yield return base.StartCoroutine(this._Timer(0, this.autoDisappearEnterTime));

        _ReleaseTips();
    }

    /// <summary>
    /// Waits endTime minus startTime seconds. Every caller passes 0 as the start, so the wait
    /// equals endTime.
    /// </summary>
    protected IEnumerator _Timer(float startTime, float endTime)
    {
        yield return new WaitForSeconds(endTime - startTime);
    }

    protected virtual void _AddHandlers()
    {
        // _Awake guarantees a dispatcher by adding a MouseDispatcher when none is found.
        inputDispatcher.onHover += this.HoverHandler;
        inputDispatcher.onFastHover += this.FastHoverHandler;
        inputDispatcher.onPress += this.PressHandler;
    }

    protected override void _Update()
    {
        base._Update();

        // A press cancel is applied here within a frame, and _ReleaseTips also clears the flag.
        if (this._cancelTips)
        {
            this._ReleaseTips();
        }
    }

    protected override void _Awake()
    {
        base._Awake();

        _model = GetComponent<GODataModel>();

        // Prefers the inspector value, then a sibling component, and only then adds a new one.
        if (inputDispatcher == null)
        {
            inputDispatcher = GetComponent<MouseDispatcher>();
        }

        if (inputDispatcher == null)
        {
            inputDispatcher = gameObject.AddComponent<MouseDispatcher>();
            Debug.Log("[TipsController] add mouse dispatcher");
        }

        // May be null, in which case tips are shown without repositioning.
        this._layoutController = GetComponent<TipsLayoutController>();
    }

    protected override void _Start()
    {
        base._Start();

        _AddHandlers();
    }

    protected override void _OnDestroy()
    {
        // Stops the timers and hides the tip before the base teardown runs.
        _ReleaseTips();

        base._OnDestroy();
    }
    /// <summary>
    /// Delays in seconds for showing, for hiding after the pointer leaves, and for the automatic
    /// hide.
    /// </summary>
    public float appearEnterTime = 1.0f;
    public float disappearExitTime = 0.3f;
    public float autoDisappearEnterTime = 20.0f;
}
