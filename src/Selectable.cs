/*
 * Makes an object selectable by click through SelectionService and shows guiButtons while it is
 * selected. Each instance gets an increasing uid from a static counter in Awake. Every frame, a
 * selected object that may no longer update clears the service's selection, and an unselected one
 * is kept unselected.
 */
using UnityEngine;
using Service;

public class Selectable : BaseBehaviour {
    //~public inspector variables
    public MouseDispatcher mouseDispatcher;
    public GameObject guiButtons;

    //~private variables
    private static int __uid = 0;
    private int _uid;
    private bool _isSelected;

    //~properties variables
    public bool IsSelected { get { return _isSelected; } }
    public int Uid { get { return _uid; } }

    //~methods
    protected void MouseUpAsButtonHandler(int mBtnIndex) {
        // Clicks are ignored while locked or when updates are not allowed.
        if (!Locked && isAllowedUpdate)
            SelectionService.instance.Select(this);
    }
    protected override void _Awake() {
        // __uid is shared by all instances, so uids follow Awake order: 0, 1, 2 and so on.
        _uid = __uid++;
        base._Awake();
    }
    protected override void _Start() {
        // Without a mouseDispatcher the object is neither registered with the service nor
        // clickable.
        if (mouseDispatcher != null) {
            SelectionService.instance.AddSelectable(this);
            mouseDispatcher.onClick += MouseUpAsButtonHandler;
        }
        base._Start();
    }
    protected override void _OnDestroy() {
        if (mouseDispatcher != null) {
            SelectionService.instance.RemoveSelectable(this);
            mouseDispatcher.onClick -= MouseUpAsButtonHandler;
        }
        base._OnDestroy();
    }
    public void Select() {
        _isSelected = true;
        if (guiButtons != null)
            guiButtons.SetActiveRecursively(true);
    }
    public void Unselect() {
        _isSelected = false;
        if (guiButtons != null)
            guiButtons.SetActiveRecursively(false);
    }
    protected override void Update () {
        base.Update();
        // A selected object that is allowed to update is left alone. A selected one that is not
        // allowed asks the service to select nothing, and an unselected one calls Unselect every
        // frame, which hides guiButtons.
        if (isAllowedUpdate && IsSelected)
            return;
        if (IsSelected)
            SelectionService.instance.Select(null);
        else
            Unselect();
    }
}
