/*
 * Turns the input messages Unity delivers by method name (OnHover, OnPress, OnClick, OnDrag and so
 * on) into typed, publicly settable delegates, handing each to the base class's _DispatchEvent
 * together with its arguments in an object array and a Fire... name. Press and drag also feed the
 * shared multiaction controller, which is fetched from ActionsService in _Start and LinkStageInit
 * and stays null before then.
 */
using UnityEngine;

public class MouseDispatcher: EventDispatcher
{
    private MultiactionController _multiactionController;

    public delegate void HoverHandler(bool isOver);
    public delegate void PressHandler(bool isDown, int mBtnIndex);
    public delegate void SelectHandler(bool selected);
    public delegate void ClickHandler(int mBtnIndex);
    public delegate void DoubleClickHandler(int mBtnIndex);
    public delegate void DragHandler(Vector2 delta);
    public delegate void DropHandler(GameObject delta);
    public delegate void TooltipHandler(bool show);
    public delegate void ScrollHandler(float delta);

    private event HoverHandler _onHover;
    private event HoverHandler _onFastHover;
    private event PressHandler _onPress;
    private event SelectHandler _onSelect;
    private event ClickHandler _onClick;
    private event DoubleClickHandler _onDoubleClick;
    private event DragHandler _onDrag;
    private event DropHandler _onDrop;
    private event TooltipHandler _onTooltip;
    private event ScrollHandler _onScroll;

    /// <summary>
    /// Each property reads or replaces the whole private event, so assigning drops earlier
    /// subscribers.
    /// </summary>
    public HoverHandler onHover {get{return this._onHover;}set{this._onHover = value;}}
    public HoverHandler onFastHover { get { return this._onFastHover; } set { this._onFastHover = value; } }
    public PressHandler onPress { get { return this._onPress; } set { this._onPress = value; } }
    public SelectHandler onSelect { get { return this._onSelect; } set { this._onSelect = value; } }
    public ClickHandler onClick { get { return this._onClick; } set { this._onClick = value; } }
    public DoubleClickHandler onDoubleClick { get { return this._onDoubleClick; } set { this._onDoubleClick = value; } }
    public DragHandler onDrag { get { return this._onDrag; } set { this._onDrag = value; } }
    public DropHandler onDrop { get { return this._onDrop; } set { this._onDrop = value; } }
    public TooltipHandler onTooltip { get { return this._onTooltip; } set { this._onTooltip = value; } }
    public ScrollHandler onScroll { get { return this._onScroll; } set { this._onScroll = value; } }

    private void OnHover(bool isOver)
    {
        this._DispatchEvent(this._onHover, new object[]{isOver}, "FireHover");
    }

    private void OnPress(bool isDown)
    {
        // UICamera.currentTouchID maps to a button index by -id-1: -1 gives 0 and -2 gives 1.
        // Anything else, such as -3 giving 2 or touch id 0 giving -1, is dropped here before any
        // handler runs.
        int mButtonIndex = -UICamera.currentTouchID-1;
        if (mButtonIndex != 0 && mButtonIndex != 1)
        {
            return;
        }
        // Releasing the button during a multiaction ends it before press handlers hear of the
        // release.
        if (this._multiactionController != null && !isDown && this._multiactionController.isMultiaction)
        {
            this._multiactionController.EndMultiaction();
        }
        this._DispatchEvent(this._onPress, new object[]{isDown, mButtonIndex}, "FirePress");
    }

    private void OnSelect(bool selected)
    {
        this._DispatchEvent(this._onSelect, new object[]{selected}, "FireSelect");
    }

    private void OnClick()
    {
        // Click and double-click use the same -id-1 index but pass it unfiltered, so other buttons
        // and touches reach these handlers.
        this._DispatchEvent(this._onClick, new object[]{-UICamera.currentTouchID-1}, "FireClick");
    }

    private void OnDoubleClick()
    {
        this._DispatchEvent(this._onDoubleClick, new object[]{-UICamera.currentTouchID - 1}, "FireDoubleClick");
    }

    private void OnDrag(Vector2 delta)
    {
        // A drag from the pressed object starts a multiaction, which hovering then extends.
        if (this._multiactionController != null)
        {
            this._multiactionController.CheckDrag(GetComponent<ActionController>());
        }
        this._DispatchEvent(this._onDrag, new object[]{delta}, "FireDrag");
    }

    private void OnDrop(GameObject go)
    {
        this._DispatchEvent(this._onDrop, new object[]{go}, "FireDrop");
    }

    private void OnTooltip(bool show)
    {
        this._DispatchEvent(this._onTooltip, new object[]{show}, "FireTooltip");
    }

    private void OnScroll(float delta)
    {
        this._DispatchEvent(this._onScroll, new object[]{delta}, "FireScroll");
    }

    protected override void _Start()
    {
        base._Start();
        this._multiactionController = Service.ActionsService.instance.multiactionController;
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        // Until _Start or this runs, the multiaction steps in OnPress and OnDrag are skipped.
        this._multiactionController = Service.ActionsService.instance.multiactionController;
    }

    /// <summary>
    /// Fires only onFastHover with false, directly rather than through _DispatchEvent, and only
    /// when it has subscribers; onHover is not raised.
    /// </summary>
    public void OnHoverFalse()
    {
        if (onFastHover != null)
        {
            onFastHover(false);
        }
    }
}
