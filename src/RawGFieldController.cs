/*
 * Keeps a RawGField sized and tests or stamps GFieldItem templates onto it at a given row and
 * column offset. UpdateRawGFieldSizes resizes and rebuilds the grid, then raises the sizes-changed
 * event. Overlaps classifies every template cell and padding cell that falls inside the field as
 * allowed or disallowed, and writes those results back onto the item. UpdateRawGField reads
 * item.underLockedArea and item.disallowedCells and stamps the item's cell types into the
 * remaining cells. The padding helpers turn padding offsets into field indexes or world positions.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent (typeof(RawGField))]
public class RawGFieldController : EventDispatcher
{
    public delegate void RawGFieldSizesChangedHandler();
    private event RawGFieldSizesChangedHandler _onRawGFieldSizesChanged;
    public RawGFieldSizesChangedHandler onRawGFieldSizesChanged {
        get {
            return _onRawGFieldSizesChanged;
        }
        set { _onRawGFieldSizesChanged = value;
        }
    }
  
    private RawGField _rawGField;
    public RawGField rawGField
    {
       get { return _rawGField; }
       set { _rawGField = value; }
    }

    /// <summary>
    /// Returns early when the size is unchanged, so the event fires only on a real resize; a resize
    /// rebuilds the grid and clears every cell.
    /// </summary>
    public void UpdateRawGFieldSizes(int rows, int columns) {
        if (_rawGField.columns == columns && _rawGField.rows == rows) {
            return;
        }

        _rawGField.columns = columns;
        _rawGField.rows = rows;
        _rawGField.UpdateGField();
        _DispatchEvent(_onRawGFieldSizesChanged, null, "RawGFieldController.OnRawGFieldSizesChanged");
    }

    /// <summary>
    /// Overlapping with RawGField
    /// </summary>
    /// <returns>List of indexes for collision induced cells</returns>
    /// <param name="hi">gfieldHIndex</param>
    /// <param name="wi">gfieldWIndex</param>
    /// <param name="item">Item.</param>
    public List<int> Overlaps(int hi, int wi, GFieldItem item) {
        // Disallowed cells are recorded as template indexes, while allowed cells are recorded as
        // whole-field indexes.
        List<int> newDisallowedCells = new List<int>();
        List<int> newAllowedCells = new List<int>();
        List<RawGField.GFieldCell> newDisallowedRefCells = new List<RawGField.GFieldCell>();
        List<RawGField.GFieldCell> newAllowedRefCells = new List<RawGField.GFieldCell>();

        int sWidth, sHeight, sIndex;
        sWidth = sHeight = sIndex = -1;
        RawGField.GameCellType sCellType;

        bool underLolked, overPotStand;
        underLolked = overPotStand = false;
        RawGField.GFieldCell cell;
        foreach(int templateItemIndex in item.template) {
            if (!(GFieldController.SIndexToCoordinates (templateItemIndex, item.templateHeight, item.templateWidth, out sHeight, out sWidth))) {
                continue;
            }
            // Template cells that land outside the field are skipped entirely and appear in
            // neither list.
            if (sWidth + wi < 0 || sHeight + hi < 0 || sWidth + wi >= _rawGField.columns || sHeight + hi >= _rawGField.rows) {
                continue;
            }

            cell = _rawGField[sHeight+hi, sWidth+wi, true];
            sCellType = cell.cellType;
            // Only an item that is not itself a LockedArea counts as under a locked area.
            if (sCellType == RawGField.GameCellType.LockedArea && item._itemType != RawGField.GameCellType.LockedArea) {
                underLolked = true;
            }
            if (cell.cellType == RawGField.GameCellType.PotStand) {
                overPotStand = true;
            }

            // A cell is disallowed if its type or Any appears in the item's disallowed list, or if
            // neither its type nor Any appears in the allowed list. For example, an item allowed
            // only over Roof is disallowed over a Wall cell.
            if (item._disallowedOverlapped.Contains(sCellType) 
                || item._disallowedOverlapped.Contains(RawGField.GameCellType.Any)
                || (!item._allowedOverlapped.Contains(sCellType) && !item._allowedOverlapped.Contains(RawGField.GameCellType.Any))) {
                newDisallowedCells.Add(templateItemIndex);
                newDisallowedRefCells.Add(cell);
            } else {
                sIndex = ((sHeight+hi)*_rawGField.columns+(sWidth+wi));
                newAllowedCells.Add(sIndex);
                newAllowedRefCells.Add(cell);
            }
        }

        item.isOverPotStand = overPotStand;
        item.underLockedArea = underLolked;
        // Padding results are rebuilt on every call.
        item.disallowedPaddingIndexes.Clear();
        // The item now holds this same list, so allowed padding indexes added below also appear in
        // item.allowedCells.
        item.allowedCells = newAllowedCells;
        
        if (item.hasPadding && item.paddingCell != null) {
            foreach(Vector2 paddingCoordinat in item.paddingCell){
                // Padding coordinates are stored as (column, row) offsets from the item's anchor
                // cell.
                sWidth = Convert.ToInt32 (paddingCoordinat.x);
                sHeight = Convert.ToInt32 (paddingCoordinat.y);
                 
                if (sWidth + wi < 0 || sHeight + hi < 0 || sWidth + wi >= _rawGField.columns || sHeight + hi >= _rawGField.rows) {
                    continue;
                }             
                
                sCellType = _rawGField [sHeight + hi, sWidth + wi];        
                sIndex = ((sHeight+hi)*_rawGField.columns+(sWidth+wi));
                if (item._disallowedOverlapped.Contains(sCellType) 
                    || item._disallowedOverlapped.Contains(RawGField.GameCellType.Any)
                    || (!item._allowedOverlapped.Contains(sCellType) && !item._allowedOverlapped.Contains(RawGField.GameCellType.Any))) {
                    item.disallowedPaddingIndexes.Add(sIndex);
                } else {
                    newAllowedCells.Add(sIndex);
                }
            }
        }

        item.disallowedRefCells = newDisallowedRefCells;
        item.allowedRefCells = newAllowedRefCells;

        return newDisallowedCells;
    }


    public List<Vector2> PaddingsToAbsoluteCoordinates(GFieldItem item, int hi, int wi, float cellWidth, float cellHeight) {
        Vector2 ltWorldPos = item.templateBottomLeft + item.cachedTransform.position;
        Vector2[] cells = item.paddingCell;
        List<Vector2> absolutePosPadding = new List<Vector2>(cells.Length);
        
        foreach(Vector2 paddingCoord in cells){
            int w = Convert.ToInt32 (paddingCoord.x);
            int h = Convert.ToInt32 (paddingCoord.y);
            
            if (w + wi < 0 || h + hi < 0 || w + wi >= _rawGField.columns || h + hi >= _rawGField.rows) {                
                // A cell outside the field gets the marker (-2000, -2000), so the result stays
                // one-to-one with paddingCell.
                absolutePosPadding.Add(new Vector2(-2000.0f, -2000.0f));
                continue;
            }             
            
            // Positions are measured from the item's own bottom-left world point; hi and wi are
            // used only for the bounds check.
            Vector2 wp = new Vector2(w * cellWidth, h * cellHeight) + ltWorldPos;
            absolutePosPadding.Add(wp);
        }

        return absolutePosPadding;
    }

    public List<int> PaddingsToAbsolute(GFieldItem item, int hi, int wi) {
        Vector2[] cells = item.paddingCell;
        List<int> pi = new List<int>(cells.Length);
        foreach(Vector2 paddingCoord in cells){
            int w = Convert.ToInt32 (paddingCoord.x);
            int h = Convert.ToInt32 (paddingCoord.y);
            
            if (w + wi < 0 || h + hi < 0 || w + wi >= _rawGField.columns || h + hi >= _rawGField.rows) {                
                pi.Add(-1);
                continue;
            }             
            
            // For example, with 10 columns, hi 2, wi 3 and padding (1, 0), the index is 2 * 10 + 4
            // = 24; cells outside the field give -1 instead.
            pi.Add((h+hi)*_rawGField.columns + w+wi);
        }
        return pi;
    }

    public bool ResolveConflicts(int hi, int wi, GFieldItem item) {
        return false;
    }
    
    public GFieldItem UpdateRawGField(int hi, int wi, GFieldItem item) {
        int sWidth, sHeight;
        sWidth = sHeight = -1;

        // Items under a locked area are never written into the grid.
        if (item.underLockedArea) {
            return null;
        }

        GFieldItem originalItem = null;

        foreach(int ti in item.template) {
            if (item.disallowedCells.Contains(ti)) {
                continue;
            }

            if (!(GFieldController.SIndexToCoordinates (ti, item.templateHeight, item.templateWidth, out sHeight, out sWidth))) {
                continue;
            }
            if (hi + sHeight < 0 || hi + sHeight >= _rawGField.rows || wi + sWidth < 0 || wi + sWidth >= _rawGField.columns) {
                continue;
            }

            RawGField.GFieldCell sCell = _rawGField[sHeight+hi, sWidth+wi, true];
            // Returns the item that was in the first cell written (null if that cell was empty or
            // nothing was written); the item being placed overwrites every written cell.
            if (originalItem == null) {
                originalItem = sCell.gFieldItem;
            }
            // The new cell type comes from the item's own template cell at the same template row
            // and column.
            sCell.cellType = item [sHeight, sWidth, true];
            sCell.gFieldItem = item;
        }
        
        return originalItem;
    }

    protected override void _Awake ()
    {
        base._Awake ();
        // RequireComponent guarantees a RawGField on this object; it is looked up again at
        // LinkStageInit.
        _rawGField = GetComponent<RawGField>();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();

        _rawGField = GetComponent<RawGField>();
    }
}
