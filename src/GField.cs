/*
 * Describes a grid laid over a pixel rectangle centred on center. It stores column and row counts,
 * derives cell sizes from the pixel size, and keeps a link to a RawGFieldController on the same
 * object, which is resized whenever rows or columns change. As gizmos it draws the outline and the
 * cell lines, but only when the shared GFieldController has grid drawing enabled and a renderer
 * exists. The controller reference is looked up in _Awake and again in LinkStageInit.
 */
using UnityEngine;

public class GField : BaseBehaviour
{
    /// <summary>
    /// Serialized but hidden from the inspector; change it through columns so the raw field is
    /// resized as well.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private int _columns;

    [HideInInspector]
    [SerializeField]
    private int _rows;

    public int pixelsWidth;

    public int pixelsHeight;

    public Vector3 center = Vector3.zero;

    /// <summary>
    /// Starts at -1; the getter recomputes it on each read whenever the count is nonzero.
    /// </summary>
    private float _cellWidth = -1f;

    private float _cellHeight = -1f;

    private RawGFieldController _rawGFieldController;

    public float cellWidth
    {
        get
        {
            if (columns != 0)
            {
                // pixelsWidth / columns is integer division done before the cast, so 100 pixels
                // over 3 columns gives 33, not 33.33, and the cells need not fill the width
                // exactly.
                _cellWidth = (float)(pixelsWidth / columns);
            }
            else
            {
                // With zero columns it returns 1 and leaves the cached value unchanged.
                return 1f;
            }
            return _cellWidth;
        }
    }

    public float cellHeight
    {
        get
        {
            if (rows != 0)
            {
                _cellHeight = (float)(pixelsHeight / rows);
            }
            else
            {
                return 1f;
            }
            return _cellHeight;
        }
    }

    public int columns
    {
        get
        {
            return _columns;
        }
        set
        {
            // Only a real change triggers a resize; assigning the same count does nothing.
            if (_columns != value)
            {
                _columns = value;
                // Until the raw controller has been found, the new count is only stored.
                if (_rawGFieldController != null)
                {
                    _rawGFieldController.UpdateRawGFieldSizes(_rows, _columns);
                }
            }
        }
    }

    public int rows
    {
        get
        {
            return _rows;
        }
        set
        {
            if (_rows != value)
            {
                _rows = value;
                if (_rawGFieldController != null)
                {
                    _rawGFieldController.UpdateRawGFieldSizes(_rows, _columns);
                }
            }
        }
    }

    public RawGFieldController rawGFieldController
    {
        get
        {
            return _rawGFieldController;
        }

        set
        {
            _rawGFieldController = value;
        }
    }

    private void OnDrawGizmos()
    {
        DrawGrid();
    }

    public void DrawGrid()
    {
        // The halving is integer division, so a width of 101 puts the edges at -50 and 50 around
        // center.
        Vector3 topLeft = new Vector3((float)(-pixelsWidth / 2), (float)(pixelsHeight / 2), 0) + center;
        Vector3 topRight = new Vector3((float)(pixelsWidth / 2), (float)(pixelsHeight / 2), 0) + center;
        Vector3 bottomRight = new Vector3((float)(pixelsWidth / 2), (float)(-pixelsHeight / 2), 0) + center;
        Vector3 bottomLeft = new Vector3((float)(-pixelsWidth / 2), (float)(-pixelsHeight / 2), 0) + center;

        Service.GFieldService.instance.InitGFieldSystem();
        GFieldController gfc = Service.GFieldService.instance.gFieldController;

        // Drawing stops after the outline checks if there is no controller, grid drawing is off,
        // or no renderer exists.
        if (gfc == null || !gfc.drawGizmosGrid)
            return;
        if (Service.GFieldService.instance.gFieldRenderer == null)
            return;

        Gizmos.color = Service.GFieldService.instance.gFieldRenderer.gridColor;
        Gizmos.DrawLine(topLeft, topRight);
        Gizmos.DrawLine(topRight, bottomRight);
        Gizmos.DrawLine(bottomRight, bottomLeft);
        Gizmos.DrawLine(bottomLeft, topLeft);

        // Counts of zero or less are raised to 1 while drawing, and because this goes through the
        // setters it also resizes the raw field.
        if (columns <= 0)
        {
            columns = 1;
        }
        if (rows <= 0)
        {
            rows = 1;
        }
        float stepX = cellWidth;
        float stepY = cellHeight;
        int i = 0;
        int j = 0;
        // One loop draws both sets of lines. Index 0 is the left or bottom edge, and the far edges
        // come from the outline, so columns=4 draws vertical lines at 0, 1, 2 and 3 cell widths.
        while (i < columns || j < rows)
        {
            Vector3 columnShift = new Vector3(i * stepX, 0, 0);
            Vector3 rowShift = new Vector3(0, j * stepY, 0);
            if (i < columns)
            {
                Gizmos.DrawLine(bottomLeft + columnShift, topLeft + columnShift);
            }
            if (j < rows)
            {
                Gizmos.DrawLine(bottomLeft + rowShift, bottomRight + rowShift);
            }
            i++;
            j++;
        }
    }

    /// <summary>
    /// Uses the same integer-division formula as the getters, but leaves a cached size unchanged
    /// when its count is zero.
    /// </summary>
    private void _UpdateCellSize()
    {
        if (columns != 0)
        {
            _cellWidth = (float)(pixelsWidth / columns);
        }
        if (rows != 0)
        {
            _cellHeight = (float)(pixelsHeight / rows);
        }
    }

    protected override void _Awake()
    {
        base._Awake();
        _rawGFieldController = GetComponent<RawGFieldController>();
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        // Repeated here so the reference is set whichever of _Awake or LinkStageInit runs.
        _rawGFieldController = GetComponent<RawGFieldController>();
    }
}
