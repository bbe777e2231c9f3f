/*
 * Maps between world positions and the cells of a grid field and keeps the cell table of the
 * sibling GField's rawGFieldController in step as GFieldItems are placed, moved and removed.
 * Positions are converted by shifting them to a bottom-left origin at the field center minus half
 * its pixel size and dividing by the cell size. SetGFieldItem and UnsetGFieldItem write the cells
 * under an item's template, FindPosition searches rings of cells for a free spot, and
 * CheckPosition decides when a spot counts as free. The component publishes itself through
 * Instance and GFieldService, either from _Awake or from the staged init methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;

[RequireComponent(typeof(GField))]
public class GFieldController: EventDispatcher, IServiceStageInit {
    private GField _gField;

    [SerializeField]
    private bool _drawGrid = false;

    [SerializeField]
    private bool _drawArea = false;

    [SerializeField]
    private bool _drawGizmosGrid = false;

    [SerializeField]
    private bool _drawGizmosArea = false;

    /// <summary>
    /// Static handle to the controller; each _Awake overwrites it, so with several controllers it
    /// points at the last one awakened.
    /// </summary>
    public static GFieldController Instance;

    public GFieldController() : base() {
    }

    private event RawGFieldSizesChangedHandler _onRawGFieldSizesChanged;
    private event NormalizePositionHandler _onNormalizePosition;
    public delegate void NormalizePositionHandler();

    public delegate void RawGFieldSizesChangedHandler();


    /// <summary>
    /// Splits a row-major flat index into row (hi) and column (wi), e.g. index 7 with width 3 gives
    /// hi 2, wi 1. Height is checked only for being positive, not used as an upper bound, so an
    /// index past the last row still yields true.
    /// </summary>
    static public bool SIndexToCoordinates(int index, int height, int width, out int hi, out int wi) {
        hi = -1;
        wi = -1;
        if (width <= 0 || height <= 0)
            return false;
        hi = index / width;
        wi = index % width;
        return true;
    }

    //events
    public RawGFieldSizesChangedHandler onRawGFieldSizesChanged {
        get { return _onRawGFieldSizesChanged; }
        set { _onRawGFieldSizesChanged = value; }
    }

    public NormalizePositionHandler onNormalizePosition {
        get { return _onNormalizePosition; }
        set { _onNormalizePosition = value; }
    }

    public bool drawGrid {
        get { return _drawGrid; }
        set { _drawGrid = value; }
    }

    public bool drawArea {
        get { return _drawArea; }
        set { _drawArea = value; }
    }

    public bool drawGizmosGrid {
        get { return _drawGizmosGrid; }
        set { _drawGizmosGrid = value; }
    }

    public bool drawGizmosArea {
        get { return _drawGizmosArea; }
        set { _drawGizmosArea = value; }
    }

    public GField gField {
        get { return _gField; }
        set { _gField = value; }
    }

    /// <summary>
    /// Each pair is stored as (row, column) in x and y; an index that cannot be split gets (-2000,
    /// -2000). When the raw controller is missing the list comes back empty.
    /// </summary>
    public List<Vector2> IndexesToCoordinates(int[] indexes) {
        List<Vector2> ret = new List<Vector2>(indexes.Length);
        int hi = -1;
        int wi = -1;
        if (gField.rawGFieldController != null)
            foreach (int i in indexes) {
                if (SIndexToCoordinates(i, gField.rawGFieldController.rawGField.rows, gField.rawGFieldController.rawGField.columns, out hi, out wi)) {
                    ret.Add(new Vector2(hi, wi));
                } else {
                    ret.Add(new Vector2(-2000, -2000));
                }
            }
        return ret;
    }
    

    /// <summary>
    /// Fails when the position is outside the field, when there is no raw controller, or when the
    /// indexer throws; the exception is logged and cell stays null.
    /// </summary>
    public bool GetCell(Vector3 targetPosition, out RawGField.GFieldCell cell) {
        int hi = -1;
        int wi = -1;
        cell = null;
        if (WorldPositionToFieldPosition(targetPosition, out hi, out wi))
            if (_gField.rawGFieldController != null)
                try {
                    cell = _gField.rawGFieldController.rawGField[hi, wi, true];
                    return true;
                } catch (Exception e) {
                    Debug.LogError("[GFieldController.GetCell] " + e.Message);
                }
        return false;
    }
    
    /// <summary>
    /// The item's anchor cell is the one under its template's bottom-left corner at its current
    /// transform position; the raw controller turns the paddings into coordinates from that cell
    /// and the cell size.
    /// </summary>
    public bool AbsolutePaddingCoordinates(GFieldItem item, out Vector2[] absolutePaddings) {
        absolutePaddings = null;
        if (item == null) {
            return false;
        }

        int hi = -1;
        int wi = -1;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + item.cachedTransform.position, out hi, out wi)) {
            if (_gField.rawGFieldController != null) {
                absolutePaddings = _gField.rawGFieldController.PaddingsToAbsoluteCoordinates(item, hi, wi, _gField.cellWidth, _gField.cellHeight).ToArray();
            } else {
                return false;
            }

            return true;
        }

        return false;
    }

    //paddings
    public bool AbsolutePaddings(GFieldItem item, out int[] absolutePaddings) {
        absolutePaddings = null;
        if (item == null)
            return false;
        int hi = -1;
        int wi = -1;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + item.cachedTransform.position, out hi, out wi)) {
            if (_gField.rawGFieldController != null)
                absolutePaddings = _gField.rawGFieldController.PaddingsToAbsolute(item, hi, wi).ToArray();
            else
                return false;

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Pair.Y is used as the row and Pair.X as the column; the result is the cell's bottom-left
    /// corner, and if the field is missing it is Vector3.zero.
    /// </summary>
    public Vector3 GetWorldPosition(Pair pair) {
        Vector3 position = Vector3.one;
        FieldPositionToWorldPosition(pair.Y, pair.X, out position);
        return position;
    }

    //finder
    public bool FindPosition(GFieldItem item, Vector3 targetPosition, out Vector3 newTargetPosition) {
        int targetHi = -1;
        int targetWi = -1;
        int n = 1;
        int delta = 1;
        int columns = gField.columns;
        int rows = gField.rows;

        newTargetPosition = targetPosition;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + newTargetPosition, out targetHi, out targetWi))
            if (_gField.rawGFieldController != null) {
                for (; n < columns && delta < rows; n++, delta++) {
                    //up to right probe
                    for (int hi = targetWi - n; hi < targetWi + n; hi++) {
                        if (CheckPosition(item, targetHi + delta, hi)) {
                            if (item.disallowedPaddingIndexes.Count > 0) {
                                continue;
                            }

                            if (FieldPositionToWorldPosition(targetHi + delta, hi, out newTargetPosition)) {
                                newTargetPosition = newTargetPosition - item.templateBottomLeft;
                                return true;
                            } else {
                                continue;
                            }
                        }
                    }
                    //right to down probe
                    int wi = targetWi + n;
                    // Runs down the column targetWi + n from targetHi + delta to targetHi - delta
                    // + 1.
                    for (int hi = targetHi + delta; hi > targetHi - delta; hi--) {
                        if (CheckPosition(item, hi, wi)) {
                            if (item.disallowedPaddingIndexes.Count > 0) {
                                continue;
                            }

                            if (FieldPositionToWorldPosition(hi, wi, out newTargetPosition)) {
                                newTargetPosition = newTargetPosition - item.templateBottomLeft;
                                return true;
                            } else {
                                continue;
                            }
                        }
                    }
                    //down to left probe
                    int downWi = targetWi + n;
                    int downHi = targetHi - delta;
                    // Runs left along the row targetHi - delta from targetWi + n to targetWi - n +
                    // 1.
                    for (; downWi > targetWi - n; downWi--) {
                        if (CheckPosition(item, downHi, downWi)) {
                            if (item.disallowedPaddingIndexes.Count > 0) {
                                continue;
                            }

                            if (FieldPositionToWorldPosition(downHi, downWi, out newTargetPosition)) {
                                newTargetPosition = newTargetPosition - item.templateBottomLeft;
                                return true;
                            } else {
                                continue;
                            }
                        }
                    }
                    //left to up probe
                    wi = targetWi - n;
                    // Runs up the column targetWi - n from targetHi - delta to targetHi + delta -
                    // 1, closing the ring.
                    for (int hi = targetHi - delta; hi < targetHi + delta; hi++) {
                        if (CheckPosition(item, hi, wi)) {
                            if (item.disallowedPaddingIndexes.Count > 0) {
                                continue;
                            }

                            if (FieldPositionToWorldPosition(hi, wi, out newTargetPosition)) {
                                newTargetPosition = newTargetPosition - item.templateBottomLeft;
                                return true;
                            } else {
                                continue;
                            }
                        }
                    }
                }
                return false;
            } else {
                return true;
            }
        else
            return false;
    }

    /// <summary>
    /// A cell is free only when the raw controller reports no disallowed overlaps, the item has no
    /// disallowed padding indexes and it is not under a locked area. The overlap result is stored
    /// on item.disallowedCells as a side effect, which SetGFieldItem and UnsetGFieldItem later
    /// read. Without a raw controller every position passes.
    /// </summary>
    public bool CheckPosition(GFieldItem item, int hi, int wi) {
        if (_gField.rawGFieldController != null) {
            var disallowedOverlapped = _gField.rawGFieldController.Overlaps(hi, wi, item);
            item.disallowedCells = disallowedOverlapped;
            if ((disallowedOverlapped != null && disallowedOverlapped.Count > 0) ||
                 (item.disallowedPaddingIndexes != null && item.disallowedPaddingIndexes.Count > 0) ||
                  item.underLockedArea) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tests the cell under the template's bottom-left corner when the item stands at
    /// targetPosition; positions outside the field are rejected.
    /// </summary>
    public bool CheckPosition(GFieldItem item, Vector3 targetPosition) {
        int hi = -1;
        int wi = -1;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + targetPosition, out hi, out wi))
            return CheckPosition(item, hi, wi);
        else
            return false;
    }

    public bool CheckPosition(GFieldItem item) {
        return CheckPosition(item, item.cachedTransform.position);
    }

    //setter/unsetter
    public bool UnsetGFieldItem(GFieldItem item, Vector3 previousPosition, bool updatePosition = true) {
        int hi = -1;
        int wi = -1;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + previousPosition, out hi, out wi)) {
            if (updatePosition) {
                foreach (int i in item.template) {
                    if (item.disallowedCells != null && item.disallowedCells.Contains(i))
                        continue;
                    if (_gField.rawGFieldController == null)
                        break;
                    int phi = -1;
                    int pwi = -1;
                    if (!SIndexToCoordinates(i, item.templateHeight, item.templateWidth, out pwi, out phi))
                        continue;
                    RawGField.GameCellType overlapped = RawGField.GameCellType.Roof;
                    if (hi + pwi >= gField.rows || hi + pwi < 0 || wi + phi >= gField.columns || phi + wi < 0) {
                        continue;
                    }
                    if (item._allowedOverlapped.Count > 0) {
                        overlapped = item._allowedOverlapped[0];
                    }
                    if (gField.rawGFieldController.rawGField[hi + pwi, wi + phi] != RawGField.GameCellType.LockedArea) {
                        RawGField.GFieldCell cell = gField.rawGFieldController.rawGField[hi + pwi, wi + phi, true];
                        if (cell == null) {
                            continue;
                        }

                        cell.cellType = overlapped;
                        cell.gFieldItem = item.prevItem;
                    }
                }
            }
            return true;
        }
        return false;
    }

    

    /// <summary>
    /// Anchors the item at the cell under its template's bottom-left corner, resolves conflicts
    /// there through the raw controller and records the disallowed overlaps found before resolving.
    /// With updatePosition the raw table is written and the item it returns is kept in prevItem for
    /// UnsetGFieldItem to restore. The item is then snapped to the cell's world corner minus
    /// templateBottomLeft; this happens even with no raw controller.
    /// </summary>
    public bool SetGFieldItem(GFieldItem item, bool updatePosition = true) {
        int hi = -1;
        int wi = -1;
        if (WorldPositionToFieldPosition(item.templateBottomLeft + item.cachedTransform.position, out hi, out wi)) {
            if (_gField.rawGFieldController != null) {
                var disallowedOverlapped = _gField.rawGFieldController.Overlaps(hi, wi, item);

                _gField.rawGFieldController.ResolveConflicts(hi, wi, item);
                
                item.disallowedCells = disallowedOverlapped;
            }

            //then place it
            if (updatePosition && _gField.rawGFieldController != null)
                item.prevItem = gField.rawGFieldController.UpdateRawGField(hi, wi, item);
            Vector3 point = new Vector3(wi * _gField.cellWidth, hi * _gField.cellHeight, 0.0f); //global position by field
            point = _DenormalizePosition_Unsafe(point) - item.templateBottomLeft;//normalize position and relax
            // The z coordinate is made equal to y, so depth follows the item's vertical place on
            // the field.
            point.z = point.y;
            item.UpdatePosition(point);
            return true;
        }
        return false;
    }

    
    /// <summary>
    /// Outside play mode the request goes as a SendMessage broadcast to this object and its
    /// children; in play mode it goes to the subscribers of onNormalizePosition instead.
    /// </summary>
    public void UpdateGFieldItems() {
        if (!Application.isPlaying)
            BroadcastMessage("OnNormalizePosition", SendMessageOptions.DontRequireReceiver);
        else
            _DispatchEvent(_onNormalizePosition, null, "GFieldController.UpdateGFieldItems");
    }

    /// <summary>
    /// posTo is not read: SetGFieldItem takes the destination from the item's current transform, so
    /// the transform must already stand at the new place when this is called. The Unset result is
    /// ignored.
    /// </summary>
    public bool MoveItem(Vector3 posFrom, Vector3 posTo, GFieldItem item) {
        UnsetGFieldItem(item, posFrom);
        return SetGFieldItem(item);
    }

    /// <summary>
    /// Returns cell centers: each cell's bottom-left world corner plus half a cell in x and y.
    /// Indexes that cannot be split are dropped, so the result can be shorter than the input.
    /// </summary>
    public List<Vector3> IndexesToPoints(List<int> indexes) {
        List<Vector3> ret = new List<Vector3>(indexes.Count);
        RawGFieldController rawGFieldController = gField.rawGFieldController;
        int hi = -1;
        int wi = -1;
        if (rawGFieldController == null)
            return ret;

        foreach (int i in indexes) {
            if (SIndexToCoordinates(i, rawGFieldController.rawGField.rows, rawGFieldController.rawGField.columns, out hi, out wi)) {
                Vector3 position = Vector3.zero;
                if (FieldPositionToWorldPosition(hi, wi, out position)) {
                    position.x += gField.cellWidth / 2;
                    position.y += gField.cellHeight / 2;
                    ret.Add(position);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Both bounds checks are inclusive. After shifting to the bottom-left origin the value is
    /// divided by the cell size and truncated, e.g. center x 0, pixelsWidth 100, cellWidth 10 and x
    /// 25 give 75, so wi is 7.
    /// </summary>
    public bool WorldPositionToFieldPosition(Vector3 pos, out int hi, out int wi) {
        hi = -1;
        wi = -1;
        if (_gField == (GField)null)
            return false;
        if (pos.x < _gField.center.x - _gField.pixelsWidth / 2 || pos.x > _gField.center.x + _gField.pixelsWidth / 2)
            return false;
        if (pos.y < _gField.center.y - _gField.pixelsHeight / 2 || pos.y > _gField.center.y + _gField.pixelsHeight / 2)
            return false;
        float width = _gField.cellWidth;
        float height = gField.cellHeight;
        Vector3 pos_normalize = _NormalizePosition_Unsafe(pos);
        wi = (int)(pos_normalize.x / width);
        hi = (int)(pos_normalize.y / height);
        return true;
    }

    /// <summary>
    /// Inverse of WorldPositionToFieldPosition for whole cells: it gives the bottom-left corner of
    /// the cell and does not check that hi and wi lie inside the field.
    /// </summary>
    public bool FieldPositionToWorldPosition(int hi, int wi, out Vector3 pos) {
        pos = Vector3.zero;
        if (_gField == (GField)null)
            return false;
        float width = _gField.cellWidth;
        float height = gField.cellHeight;
        Vector3 point = new Vector3(width * wi, height * hi, 0.0f); //global position by field
        pos = _DenormalizePosition_Unsafe(point);
        return true;
    }

    /// <summary>
    /// Snaps a world position to the world position of the cell it falls in; a point outside the
    /// field is left as it is and gives false.
    /// </summary>
    public bool NormalizePoint(Vector3 pos, out Vector3 point) {
        int hi = -1;
        int wi = -1;
        point = pos;
        return WorldPositionToFieldPosition(pos, out hi, out wi) && FieldPositionToWorldPosition(hi, wi, out point);
    }

    /// <summary>
    /// Moves the origin from world space to the field's bottom-left corner; it does not check
    /// _gField, hence the suffix.
    /// </summary>
    private Vector3 _NormalizePosition_Unsafe(Vector3 pos) {
        Vector3 point = (Vector3)(pos - _gField.center + new Vector3(_gField.pixelsWidth / 2, _gField.pixelsHeight / 2, 0.0f));
        return point;
    }

    /// <summary>
    /// Reverses _NormalizePosition_Unsafe, turning field-local coordinates back into world space;
    /// _gField must be set.
    /// </summary>
    public Vector3 _DenormalizePosition_Unsafe(Vector3 pos) {
        Vector3 point = (Vector3)(pos + gField.center - new Vector3(_gField.pixelsWidth / 2, _gField.pixelsHeight / 2, 0.0f));
        return point;
    }
    
    /// <summary>
    /// Draws a fixed 100 by 100 box at the field center.
    /// </summary>
    private void DrawGFieldItemArea() {
        Gizmos.color = new Color(255, 0, 0, 0.2f);
        Gizmos.DrawCube(_gField.center, new Vector3(100, 100, 0));
    }

    private void OnRawGFieldSizesChanged() {
        _DispatchEvent(_onRawGFieldSizesChanged, null, "GFieldController.OnRawGFieldSizesChanged");
    }

    /// <summary>
    /// Waits one frame before normalizing items, so objects started in the same frame can subscribe
    /// first.
    /// </summary>
    private IEnumerator _InitGField() {
        yield return null;

        UpdateGFieldItems();
    }

    /// <summary>
    /// Grid drawing is gated by drawGrid only; the other drawing flags are not read here.
    /// </summary>
    void OnDrawGizmos() {
        if (_gField == (GField)null)
            return;

        if (!drawGrid)
            return;

        _gField.DrawGrid();
    }

    /// <summary>
    /// Links the GField, publishes this controller and subscribes to size changes of the raw field;
    /// it relies on GField being present, as RequireComponent ensures.
    /// </summary>
    protected override void _Awake() {
        base._Awake();
        Instance = this;
        _gField = (GField)GetComponent<GField>();
        GFieldService.instance.gFieldController = this;
        if (_gField.rawGFieldController != null)
            _gField.rawGFieldController.onRawGFieldSizesChanged += OnRawGFieldSizesChanged;
    }

    /// <summary>
    /// Pushes the field's row and column counts to the raw table before items are normalized one
    /// frame later.
    /// </summary>
    protected override void _Start() {
        base._Start();
        if (_gField.rawGFieldController != null)
            _gField.rawGFieldController.UpdateRawGFieldSizes(_gField.rows, _gField.columns);
        StartCoroutine("_InitGField");
    }

    /// <summary>
    /// Drops one size-change subscription and clears the service reference before the base teardown
    /// runs.
    /// </summary>
    protected override void _OnDestroy() {
        if (_gField.rawGFieldController != null)
            _gField.rawGFieldController.onRawGFieldSizesChanged -= OnRawGFieldSizesChanged;
        GFieldService.instance.gFieldController = null;
        base._OnDestroy();
    }

    /// <summary>
    /// Registers this component with the context so that the stage init methods below get called.
    /// </summary>
    protected override void _InitContext() {
        base._InitContext();

        ContextService.instance.AddStage(this);
    }

    public void ServiceStageInit()
    {
        GFieldService.instance.gFieldController = this;
    }

    /// <summary>
    /// _gField must be set here for the handler and component stages, which read it without a null
    /// check.
    /// </summary>
    public override void LinkStageInit() {
        base.LinkStageInit();
        _gField = (GField)GetComponent<GField>();
    }

    public override void HandlersStageInit()
    {
        base.HandlersStageInit();
        if (_gField.rawGFieldController != null)
            _gField.rawGFieldController.onRawGFieldSizesChanged += OnRawGFieldSizesChanged;
    }

    /// <summary>
    /// Same sequence as _Start, but items are normalized right away instead of one frame later.
    /// </summary>
    public override void ComponentStageInit() {
        base.ComponentStageInit();
        if (_gField.rawGFieldController != null)
            _gField.rawGFieldController.UpdateRawGFieldSizes(_gField.rows, _gField.columns);
        UpdateGFieldItems();
    }
}
