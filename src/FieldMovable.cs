/*
 * Extends straight-line movement with a detour around one obstacle on the game field when
 * DEVUsePathFinding is on. Each frame _Move probes one frame ahead, and if the probe cell is
 * blocked by an item it takes the ring of padding cells around that item. It walks the ring both
 * ways, from the padding nearest the mover toward the padding nearest the first free cell beyond
 * the obstacle, and turns the successful walk into waypoints. _Arrived then feeds those waypoints
 * one by one as targets and finally restores the target kept in _baseTarget. Field lookups use the
 * GFieldController taken from GFieldService at start or link time.
 */
using System.Collections.Generic;
using static RawGField;
using UnityEngine;

public class FieldMovable : Movable
{
    /// <summary>
    /// Cell types the mover may enter; _CheckNextCell accepts a field cell only when its type is
    /// listed here.
    /// </summary>
    public List<GameCellType> allowedCells = new List<GameCellType>();
    public GFieldItem gFieldItem;
    //DEV temporary for testing
    public bool DEVUsePathFinding = false;
    public bool DEVDynamicPathFinding = false;

    private GFieldController _gFieldController;
    /// <summary>
    /// Target the mover was heading to before a detour, restored once every detour point has been
    /// used.
    /// </summary>
    private Vector3 _baseTarget;

    protected bool _detour = false;
    protected GFieldItem _detourItem;
    /// <summary>
    /// Pending detour waypoints in world space; the head is removed each time it becomes the
    /// target.
    /// </summary>
    private List<Vector3> points = new List<Vector3>();
    /// <summary>
    /// Probe position of the current frame, drawn as a gizmo.
    /// </summary>
    private Vector3 _checkPosition = Vector3.zero;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(_checkPosition, 3f);
    }

    protected override void _Move()
    {
        if (!DEVUsePathFinding)
        {
            base._Move();
            return;
        }
        
        GFieldCell checkCell = null;
        // _diff is a unit direction, so this is one frame of travel. With speed 100 and a 0.02 s
        // frame, it is 2 units.
        Vector3 currDelta = Time.deltaTime * _diff * speed;
        // Position of the mover's bottom-left template corner, used for all cell lookups.
        var uCamPos = this.cachedTransform.position + this.gFieldItem.templateBottomLeft;
        this._checkPosition = uCamPos + currDelta;
        this._gFieldController.NormalizePoint(_checkPosition, out _checkPosition);
		
        // A detour is planned only when the mover's own cell is passable and the probe cell is
        // not; every other case moves straight. checkCell keeps the result of the probe lookup.
        if (!DEVUsePathFinding && this._detour  || 
            !_CheckNextCell(uCamPos, out checkCell) || _CheckNextCell(this._checkPosition, out checkCell))
        {
            base._Move();
            return;
        }
        if(checkCell == null ||
           checkCell.cellType == GameCellType.Wall)
        {
            //now going to wall
            base._Move();
            return;
        }
        if (checkCell.cellType == GameCellType.LockedArea)
        {
            //do not find way to locked area
            base._Move();
            return;
        }
        
        // If the probe lies beyond the current target, the target is reached before the blocked
        // cell, so no detour is needed.
        var checkDist = Vector2.Distance(this.cachedTransform.position ,_checkPosition);
        var targetDist = Vector2.Distance(this.cachedTransform.position , this._currentTarget);
		if (checkDist > targetDist)
		{
			//if it's destination related cell than do not go to detour
            base._Move();
            return;
		}
		
        if ((checkCell == null))
        {
            Debug.LogError(string.Format("[FieldMovable._DoAllowedUpdate] cell is null"));
            base._Move();
            return;
        }
        if ((checkCell.gFieldItem == null))
        {
            Debug.LogError(string.Format("[FieldMovable._DoAllowedUpdate] cell({0}).gFieldIrtem is null", checkCell.cellType));
            base._Move();
            return;
        }

        var objectItem = checkCell.gFieldItem;
        // A pot cell that has a previous item is routed around that previous item instead.
        if (checkCell.cellType == GameCellType.Pot && checkCell.gFieldItem.prevItem != null)
            objectItem = checkCell.gFieldItem.prevItem;
			
        if (_gFieldController == null)
        {
            base._Move();
            return;
        }

        // Steps forward one frame of travel at a time until a passable cell is found or the point
        // leaves the field. checkY and checkX, filled by these conversions, become the cell the
        // detour aims for.
        GFieldCell nextCell = null;
        Vector3 nextDest = _checkPosition + currDelta;
        int checkY = -1, checkX= -1;
        if (this._gFieldController.WorldPositionToFieldPosition(nextDest, out checkY, out checkX))
        {
            while (!_CheckNextCell(nextDest, out nextCell))
            {
                nextDest += currDelta;
                if (!this._gFieldController.WorldPositionToFieldPosition(nextDest, out checkY, out checkX))
                    break;
            }
        }

        int[] paddings = null;
        var paddingsPos = objectItem.paddingCell;
        Vector2[] absPaddings = null;
        int itemY = -1, itemX = -1;
        // Field position of the obstacle's bottom-left corner, added to each padding offset below
        // to place the ring on the field.
        var itemBottomLeft = objectItem.cachedTransform.position + objectItem.templateBottomLeft;
        if (!this._gFieldController.WorldPositionToFieldPosition(itemBottomLeft , out itemX, out itemY))
        {
            base._Move();
            return;
        }
        // absPaddings gives each padding cell's world position, and paddings gives a value per
        // padding where -1 blocks that padding in the walk below.
        if (!this._gFieldController.AbsolutePaddingCoordinates(objectItem, out absPaddings))
        {
            base._Move();
            return;
        }

        if (!this._gFieldController.AbsolutePaddings(objectItem, out paddings))
        {
            base._Move();
            return;
        }

        Vector2 itemBottomLeftOffset = new Vector2(itemY, itemX);
        int srcY = -1, srcX = -1;
        if (!this._gFieldController.WorldPositionToFieldPosition(uCamPos , out srcY, out srcX))
        {
            base._Move();
            return;
        }
        Vector2 playerPaddingOffset = new Vector2(srcX, srcY);
        Vector2 checkCellPaddingOffset = new Vector2(checkX, checkY);
		
        // A -1 coordinate in either axis leaves no destination cell to route to.
        if (checkX == -1 || checkY == -1)
        {
            base._Move();
            return;
        }
		
        if(this._gFieldController.gField.rawGFieldController == null)
        {
            base._Move();
            return;
        }
		
		
        int srcPaddingIndex = -1;
        int dstPaddingIndex = -1;
        // Both searches start from a large value, so the first padding always wins.
        // srcPaddingIndex is the padding nearest the mover, and dstPaddingIndex the one nearest
        // the free cell. debugVec keeps the mover-side padding for the direction test further
        // down.
        float srcDist = 10000;
        float dstDist = 10000;
        Vector2 debugVec = Vector2.zero;
        Vector2 paddingSize = new Vector2(_gFieldController.gField.cellWidth, _gFieldController.gField.cellWidth);
        for (int i = 0; i < paddingsPos.Length; i++)
        {
            var realPos = paddingsPos[i] + itemBottomLeftOffset;
            var src = Vector2.Distance(realPos, playerPaddingOffset);
            var dst = Vector2.Distance(realPos, checkCellPaddingOffset);
            if (src < srcDist)
            {
                srcDist = src;
                debugVec = realPos;
                srcPaddingIndex = i;
            }
            if (dst < dstDist)
            {
                dstDist = dst;
                dstPaddingIndex = i;
            }
        }
		
        if (srcPaddingIndex == -1 || dstPaddingIndex == -1)
        {
            base._Move();
            return;
        }
		
        // way1 walks the ring forward (index up, wrapping to 0) and way2 backward (index down,
        // wrapping to the end), both from the mover-side padding. A walk locks for good at the
        // first padding marked -1 or whose cell is not allowed. The loop stops when either walk
        // reaches dstPaddingIndex or both are locked. With 8 paddings, source 1 and destination 4,
        // way1 visits 1, 2, 3, 4 and succeeds on the fourth pass, while way2 has seen 1, 0, 7, 6.
        List<int> way1 = new List<int>(paddings.Length / 2);
        List<int> way2 = new List<int>(paddings.Length / 2);
        bool wayOk1 = false;
        bool wayOk2 = false;
        bool isLocked1 = false;
        bool isLocked2 = false;
        GFieldCell tmpCell = null;
        int way1Index = srcPaddingIndex;
        int way2Index = srcPaddingIndex;
        for (int i = 0; i < paddings.Length && !(wayOk1 || wayOk2); i++)
        {
            if (way1Index >= paddings.Length)
                way1Index -= paddings.Length;
            if (way2Index < 0)
                way2Index += paddings.Length;

            //check allowing cells:
            isLocked1 = isLocked1 || paddings[way1Index] == -1 || !_CheckNextCell(absPaddings[way1Index] + paddingSize / 4f, out tmpCell);
            isLocked2 = isLocked2 || paddings[way2Index] == -1 || !_CheckNextCell(absPaddings[way2Index] + paddingSize / 4f, out tmpCell);
            if (!isLocked1)
            {
                way1.Add(way1Index);
            }
            if (!isLocked2)
            {
                way2.Add(way2Index);
            }
            if (isLocked1 && isLocked2)
            {
                //all locked
                break;
            }
            if (!isLocked1)
            {
                if (way1Index == dstPaddingIndex)
                {
                    //find way 1
                    wayOk1 = true;
                }
            }
            if (!isLocked2)
            {
                if (way2Index == dstPaddingIndex)
                {
                    //find way 2
                    wayOk2 = true;
                }
            }
            way1Index++;
            way2Index--;
        }
        if (!wayOk1 && !wayOk2)
        {
            Debug.LogError("[FieldMovable._DoAllowedUpdate] can't find way.");
        }

        // Both walks can only succeed in the same pass, for example when source and destination
        // are the same padding. The tie is settled by comparing the side of the obstacle where the
        // mover-side padding lies with the signs of the movement direction. The four matching
        // side-and-quadrant pairs take way1; everything else takes way2.
        if (wayOk1 && wayOk2)
        {
            //2 ways found: choose by obstacle side and movement direction
            ObstacleDirection dir = _ObstacleDirection(debugVec, itemBottomLeftOffset);
            if ((dir & ObstacleDirection.Right) == ObstacleDirection.Right && _diff.x > 0 && _diff.y > 0)
            {
                points = _PaddingsToPoints(way1, absPaddings);
            }
            else if ((dir & ObstacleDirection.Down) == ObstacleDirection.Down && _diff.x > 0 && _diff.y < 0)
            {
                points = _PaddingsToPoints(way1, absPaddings);
            }
            else if ((dir & ObstacleDirection.Left) == ObstacleDirection.Left && _diff.x < 0 && _diff.y < 0)
            {
                points = _PaddingsToPoints(way1, absPaddings);
            }
            else if ((dir & ObstacleDirection.Up) == ObstacleDirection.Up && _diff.x < 0 && _diff.y > 0)
            {
                points = _PaddingsToPoints(way1, absPaddings);
            }
            else
            {
                points = _PaddingsToPoints(way2, absPaddings);
            }
        }
        else if (wayOk1)
        {
            //1 way founded. move to way1
            points = _PaddingsToPoints(way1, absPaddings);
        }
        else if (wayOk2)
        {
            //2 way founded. move to way2
            points = _PaddingsToPoints(way2, absPaddings);
        }

        // The detour starts through _Arrived, which pops the first waypoint and makes it the
        // target. An empty list, as with a way of a single padding, falls back to straight
        // movement.
        if (points.Count > 0)
        {
            _detourItem = objectItem;
            _Arrived();
        }
        else
        {
            base._Move();
        }
    }

    /// <summary>
    /// Returns the sides of dst relative to src as combined flags, at most one horizontal and one
    /// vertical. An equal coordinate adds no flag, so identical points give None.
    /// </summary>
    private ObstacleDirection _ObstacleDirection(Vector2 src, Vector2 dst)
    {
        ObstacleDirection dir = ObstacleDirection.None;
        Vector2 diff = dst - src;
        if (diff.x > 0)
        {
            dir |= ObstacleDirection.Right;
        }
        else if (diff.x < 0)
        {
            dir |= ObstacleDirection.Left;
        }
        if (diff.y > 0)
        {
            dir |= ObstacleDirection.Up;
        }
        else if (diff.y < 0)
        {
            dir |= ObstacleDirection.Down;
        }
        return dir;
    }

    /// <summary>
    /// Turns padding indices into world waypoints half a cell from each padding position, so a way
    /// of n paddings yields n - 1 points.
    /// </summary>
    private List<Vector3> _PaddingsToPoints(List<int> way, Vector2[] paddingsPos)
    {
        List<Vector3> points = new List<Vector3>(way.Count);
        Vector2 paddingSize = new Vector2(_gFieldController.gField.cellWidth, _gFieldController.gField.cellWidth);
        for (int i = 0, lim = way.Count; i < lim; i++)
        {
            if (i != lim - 1) // last padding equals to destination cell - skip it
                points.Add(paddingsPos[way[i]] + paddingSize / 2f);
        }
        return points;
    }

    /// <summary>
    /// Waypoint targets must not overwrite the saved main target, so _baseTarget is updated only
    /// outside a detour.
    /// </summary>
    protected override void _TargetChangedHandler(Vector3 target)
    {
        if (!_detour)
        {
            _baseTarget = target;
        }
        base._TargetChangedHandler(target);
    }

    /// <summary>
    /// Aborting drops any pending detour, so the next target starts clean.
    /// </summary>
    protected override void _AbortMovementHandler()
    {
        base._AbortMovementHandler();
        _detour = false;
        points.Clear();
    }

    /// <summary>
    /// Arrival is chained. Pending waypoints are used first, then the saved main target is
    /// restored. Only an arrival with no detour in progress reaches the base class as a real
    /// arrival.
    /// </summary>
    protected override void _Arrived()
    {
        if (points.Count > 0)
        {
            _detour = true;
            _TargetChangedHandler(points[0]);
            points.RemoveAt(0);
        }
        else if (_detour)
        {
            _detour = false;
            _TargetChangedHandler(_baseTarget);
        }
        else
        {
            base._Arrived();
        }
    }

    /// <summary>
    /// Returns true when movement is not bound to cells, meaning there is no controller or no cell
    /// at the position. Returns false when the position cannot be resolved to a cell. Otherwise it
    /// returns whether the cell type is in allowedCells.
    /// </summary>
    private bool _CheckNextCell(Vector3 targetPosition, out GFieldCell nextCell)
    {
        nextCell = null;
        if (_gFieldController == null)
        {
            //Not by cells 
            return true;
        }
        if (!_gFieldController.GetCell(targetPosition, out nextCell))
        {
            return false;
        }
        if (nextCell == null)
        {
            //Not by cells
            return true;
        }
        if (allowedCells.Contains(nextCell.cellType))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps way positions to their values in paddings, skipping the first entry, so n indices give
    /// n - 1 values.
    /// </summary>
    private List<int> _LocalWayIndexesToPaddingIndexes(List<int> wayIndexes, int[] paddings)
    {
        List<int> outPaddingIndexes = new List<int>(wayIndexes.Count);
        bool first = true;
        foreach (int index in wayIndexes)
        {
            if (first)
            {
                first = false;
                continue;
            }

            outPaddingIndexes.Add(paddings[index]);
        }
        return outPaddingIndexes;
    }

    #region Runtime overrides

    /// <summary>
    /// The field controller is fetched both here and in LinkStageInit, so it is set whichever init
    /// path runs.
    /// </summary>
    protected override void _Start()
    {
        base._Start();
        this._gFieldController = Service.GFieldService.instance.gFieldController;
    }

    public override void LinkStageInit()
    {
        base.LinkStageInit();
        this._gFieldController = Service.GFieldService.instance.gFieldController;
    }

    #endregion
}
