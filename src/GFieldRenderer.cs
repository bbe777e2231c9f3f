/*
 * Draws a debug overlay of the field grid and of placement highlights using immediate-mode GL
 * calls after a camera has rendered. OnPostRender resolves the field controller and field from the
 * service once and caches them, then draws grid lines and area quads depending on the controller's
 * drawGrid and drawArea flags. The corner properties project the field's world rectangle, centred
 * on gField.center, into screen space for Camera.current, and _InitCalculation turns those corners
 * into per-cell screen sizes. GL_GFieldItemOverlapsVertex queues coloured quads into _quads, and
 * GL_DrawAreas draws and then empties them, so quads must be queued before the render that should
 * show them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Util;

public class GFieldRenderer : MonoBehaviour, IServiceStageInit
{
    public Material gridMaterial;

    /// <summary>
    /// Filled lazily by OnPostRender; until both caches are set, gField is null and every corner
    /// property would throw.
    /// </summary>
    private GFieldController _cachedController;
    private GField _cachedField;
    private Vector3 _a0, _a1, _a2, _a3;
    
    private GField gField { get { return _cachedField; } }
    private Vector3 grid_rt { 
        // Projects the point at minus half the width and plus half the height from gField.center
        // into screen space. For example, pixelsWidth 100, pixelsHeight 60 and center at the
        // origin give world point (-50, 30, 0). Every corner property needs Camera.current and
        // gField to be non-null.
        get { return Camera.current.WorldToScreenPoint(new Vector3(-gField.pixelsWidth / 2.0f, +gField.pixelsHeight / 2.0f, 0.0f) + gField.center); } 
    }
    
    private Vector3 grid_lt { 
        get { return Camera.current.WorldToScreenPoint(new Vector3(+gField.pixelsWidth / 2.0f, +gField.pixelsHeight / 2.0f, 0.0f) + gField.center); } 
    }
    
    private Vector3 grid_rb {
        get { return Camera.current.WorldToScreenPoint(new Vector3(+gField.pixelsWidth / 2.0f, -gField.pixelsHeight / 2.0f, 0.0f) + gField.center); } 
    }
    
    private Vector3 grid_lb {
        get { return Camera.current.WorldToScreenPoint(new Vector3(-gField.pixelsWidth / 2.0f, -gField.pixelsHeight / 2.0f, 0.0f) + gField.center); } 
    }

    public Vector3[] cursorVertexes = new Vector3[] {
        new Vector3(-3, -3,0),
        new Vector3(+3, -3,0),
        new Vector3(+3, +3,0),
        new Vector3(+3, +3,0),
    };

    public Color gridColor = new Color(0,255,0,1);
    /// <summary>
    /// Consecutive pairs of screen points, each pair being one line segment handed to
    /// GL_Utils.GL_Lines.
    /// </summary>
    private List<Vector3> _gridVertex = new List<Vector3>();
    /// <summary>
    /// Screen-space sizes recomputed by _InitCalculation before each vertex pass; the 1.0 defaults
    /// only matter before the first pass.
    /// </summary>
    private float _gridScaledWidth = 1.0f;
    private float _gridScaledHeight = 1.0f;
    private float _gridScaledCellWidth = 1.0f;
    private float _gridScaledCellHeight = 1.0f;
    /// <summary>
    /// Quads queued for the next GL_DrawAreas, grouped by colour, with four screen vertices per
    /// quad.
    /// </summary>
    private Dictionary<Color, List<Vector3>> _quads = new Dictionary<Color, List<Vector3>>();

    public void GL_DrawCursor() { 
        Vector3 pos = UICamera.lastTouchPosition;
        GL_Utils.GL_Lines(cursorVertexes, pos, Color.red, gridMaterial);  
    }
  
    public void GL_DrawGrid() {
        if (Application.isPlaying) {
            GL_GridVertex();
        } else {
            GL_GridVertex();
        }
        
        Service.GFieldService.instance.InitGFieldSystem();
        GL_Utils.GL_Lines(_gridVertex.ToArray(), gridColor, gridMaterial);
    }

    public void GL_DrawAreas() {
        Service.GFieldService.instance.InitGFieldSystem();
        
        GL_Utils.GL_Quads(_quads, gridMaterial);
        // Cleared after drawing, so each draw shows only the quads queued since the previous one.
        _quads.Clear();
    }

    public void GL_GridVertex() {
        // The list is cleared before the camera check, so with no current camera the grid draws
        // nothing rather than stale lines.
        _gridVertex.Clear();

        if (Camera.current == null) {
            return;
        } 

        Vector3 rt = grid_rt;
        Vector3 lt = grid_lt;
        Vector3 rb = grid_rb;
        Vector3 lb = grid_lb;
        // The outline is four segments joining the corners in turn, closing back at the first
        // corner.
        _gridVertex.Add(rt); _gridVertex.Add(lt);
        _gridVertex.Add(lt); _gridVertex.Add(rb);
        _gridVertex.Add(rb); _gridVertex.Add(lb);
        _gridVertex.Add(lb); _gridVertex.Add(rt);
        
        _InitCalculation();

        Vector3 shift;
        // One loop walks both the interior column lines and the interior row lines and keeps
        // running until both counts are reached. For example, with 3 columns and 2 rows, i = 1 and
        // 2 add two vertical lines, while j = 1 adds a single horizontal line.
        for (int i = 1, j = 1; i < gField.columns || j < gField.rows; i++, j++) {
            if (i < gField.columns) {
                // Vertical lines are offset rightwards from the left edge, running from the
                // top-left corner (rt) to the bottom-left corner (lb).
                shift = new Vector3(i * _gridScaledCellWidth, 0, 0);
                _gridVertex.Add(rt + shift); 
                _gridVertex.Add(lb + shift);
            }

            if (j < gField.rows) {
                // Horizontal lines are offset downwards from the top edge, running between the two
                // top corners.
                shift = new Vector3(0, j * _gridScaledCellHeight, 0);
                _gridVertex.Add(rt - shift); 
                _gridVertex.Add(lt - shift);
            }
        }
    }

    /// <summary>
    /// Queues green and red quads showing where a dragged or bought item may and may not sit. It
    /// does nothing unless the field exists, the controller has drawArea on, and the item is being
    /// dragged or is being bought while the game mode is BoughtPaused.
    /// </summary>
    public void GL_GFieldItemOverlapsVertex(GFieldItem gFieldItem) {
        int tWidth = gFieldItem.templateWidth;
        int tHeight = gFieldItem.templateHeight;

        if (gField == null) {
            return;
        }

        if (!Application.isPlaying) {
            Service.GFieldService.instance.InitGFieldSystem();
        }
        GFieldController gFieldController = _cachedController;
        if (gFieldController == null || !gFieldController.drawArea) {
            return;
        }

        // An item under a locked area must actually be dragging; the buying exception below does
        // not apply to it.
        if (gFieldItem.underLockedArea) {
            if (gFieldItem.sharedData == null || !gFieldItem.sharedData.dragging) {
                return;
            }
        }  
        if (gFieldItem.sharedData != null) {
            if (!gFieldItem.sharedData.dragging) {
                if (Service.GameService.instance.mode != Service.GameModes.BoughtPaused ||
                   !gFieldItem.sharedData.buying) {
                    return;    
                }
            }
        } else {
            return;
        }
        
        if (Camera.current == null) {
            return;
        }

        _InitCalculation();

        // The item's bottom-left world position is mapped to a field row and column, which is
        // where the template's disallowed cells are anchored; if that position falls outside the
        // field, nothing is queued.
        Vector3 gfieldItemWPos = gFieldItem.templateBottomLeft + gFieldItem.cachedTransform.position;
        Vector3 cellSize = new Vector3(_gridScaledCellWidth, _gridScaledCellHeight, 0);
        int selectedHIndex = -1;
        int selectedWIndex = -1;
       
        if (!gFieldController.WorldPositionToFieldPosition(gfieldItemWPos, out selectedHIndex, out selectedWIndex)) {
            return;
        }  

        // Allowed cells are whole-field indexes, so they are decoded against the full field size
        // with a zero offset.
        _CalculateVertex(cellSize
            , new Color(0, 255, 0, 0.6f)
            , gFieldItem.allowedCells
            , 0
            , 0
            , gField.rows
            , gField.columns);

        // Disallowed cells are template indexes, so they are decoded against the template size and
        // offset by the selected row and column. They are shown red unless the item is a pot over
        // a pot stand whose stand is not broken; in that case they are shown green. The first
        // disallowed ref cell is read only in that pot-over-stand case.
        if (!gFieldItem.isPot || !gFieldItem.isOverPotStand || gFieldItem.disallowedRefCells[0].gFieldItem.stand.broken) {
            _CalculateVertex(cellSize
                , new Color(255, 0, 0, 0.6f)
                , gFieldItem.disallowedCells
                , selectedHIndex
                , selectedWIndex
                , tHeight
                , tWidth);
        } else {
            _CalculateVertex(cellSize
                , new Color(0, 255, 0, 0.6f)
                , gFieldItem.disallowedCells
                , selectedHIndex
                , selectedWIndex
                , tHeight
                , tWidth);
        }

        // Padding indexes are stored as whole-field indexes, so they are decoded like the allowed
        // cells.
        if (gFieldItem.hasPadding) {
            _CalculateVertex(cellSize
                , new Color(255, 0, 0, 0.6f)
                , gFieldItem.disallowedPaddingIndexes
                , 0
                , 0
                , gField.rows
                , gField.columns);   
        }
    }

    /// <summary>
    /// Forces the field to at least one row and one column, writing the change back to the field,
    /// so the divisions below never divide by zero. The cell size is the screen extent divided by
    /// the count; for example, a grid 300 pixels wide with 3 columns gives cells 100 wide.
    /// </summary>
    private void _InitCalculation() {
        if (gField.columns <= 0) {
            gField.columns = 1;
        }
        if (gField.rows <= 0) {
            gField.rows = 1;
        }

        _gridScaledWidth = grid_lt.x - grid_rt.x;
        _gridScaledHeight = grid_rt.y - grid_lb.y;
        _gridScaledCellWidth = _gridScaledWidth / gField.columns;
        _gridScaledCellHeight = _gridScaledHeight / gField.rows;
    }

    /// <summary>
    /// Decodes each index with SIndexToCoordinates against templateHeight × templateWidth and skips
    /// indexes that fail to decode. The cell is then placed at row H + hIndex and column W +
    /// wIndex, measured from the screen bottom-left corner. For example, with 10×10 cells, H = 2, W
    /// = 1 and decoded (0, 3), the quad starts at lb + (40, 20).
    /// </summary>
    private void _CalculateVertex(Vector3 cellSize
    , Color color
    , List<int> cellIndexes
    , int H, int W, int templateHeight, int templateWidth
    ) {
        if (cellIndexes == null || cellIndexes.Count <= 0) {
            return;
        }

        Vector3 lbScreenPos = grid_lb;

        foreach (int index in cellIndexes) {
            int hIndex = -1;
            int wIndex = -1;
            if (!GFieldController.SIndexToCoordinates(index
                , templateHeight
                , templateWidth
                , out hIndex
                , out wIndex)) {
               continue;                     
            }

            if (Camera.current == null) {
                continue;
            } 

            Vector3 gWorldPos = new Vector3(
                cellSize.x * (W + wIndex),
                cellSize.y * (H + hIndex),
                0.0f) + 
                lbScreenPos;

            gWorldPos.z = 0.0f;
            // The vertices are, in order, the top-left, top-right, bottom-right and bottom-left
            // corners of the cell.
            Vector3 a0 = gWorldPos;
            Vector3 a1 = gWorldPos;
            Vector3 a2 = gWorldPos;
            Vector3 a3 = gWorldPos;
            a0.y += cellSize.y;
            a1.x += cellSize.x; a1.y += cellSize.y;
            a2.x += cellSize.x;

            Vector3[] quadVertex = new Vector3[4] { a0, a1, a2, a3 };
            List<Vector3> newQuads = null;
            // All cells of one colour share a single list, so each colour is one batch for
            // GL_Utils.GL_Quads.
            if (!_quads.ContainsKey(color)) {
                newQuads = new List<Vector3>();
                _quads.Add(color, newQuads);
            } else {
                newQuads = _quads[color];
            }
            newQuads.AddRange(quadVertex);
        }
    }
    /// <summary>
    /// Unity calls this after a camera renders. The lookups repeat every frame until the controller
    /// and its field both exist.
    /// </summary>
    private void OnPostRender() {
        if (_cachedController == null) {
            _cachedController = Service.GFieldService.instance.gFieldController;
        }
        if (_cachedController == null) {
            return;
        }
        if (_cachedField == null) {
            _cachedField = _cachedController.gField;
        }
        if (_cachedField == null) {
            return;
        }


        if (_cachedController.drawGrid) {
            GL_DrawGrid();
        }
        if (_cachedController.drawArea) {
            GL_DrawAreas();
        }
    }

    private void Start() {
        InitContext();
    }

    /// <summary>
    /// Registers with the service as soon as the object exists; ServiceStageInit repeats the same
    /// registration, and Start adds this renderer as a stage with ContextService.
    /// </summary>
    private void Awake() {
        Service.GFieldService.instance.gFieldRenderer = this;
    }

    public void InitContext() {
        _InitContext();
    }

    public virtual void ServiceStageInit() {
        Service.GFieldService.instance.gFieldRenderer = this;
    }

    protected virtual void _InitContext() {
        Service.ContextService.instance.AddStage(this);
    }
}
