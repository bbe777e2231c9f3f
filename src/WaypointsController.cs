/*
 * Breadth-first pathfinder over the WaypointArea objects found under the navigation object in
 * Awake and numbered in array order. FindPath finds the areas holding both ends, searches through
 * each area's forward, backward, right and left neighbours, and returns the crossing points in
 * walking order followed by the destination. Search state lives on the areas, so each call
 * overwrites the previousArea and linkPoint left by the last one. FindPath_, a walk along forward
 * or backward links chosen by index order, and ScanDeepRecursive, a depth-first search, are
 * alternatives that FindPath does not call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class WaypointsController : PathFindingController
{
	public GameObject navigation = null;
	
	private WaypointArea[] _areas;
	private bool _stop = false;
	
	public override List<Vector3> FindPath(Vector3 fromPos, Vector3 toPos, out bool result)
	{
		var targets = new List<Vector3>();
        result = false;
        // Areas are never collected when navigation is unset, giving an empty list and result
        // false.
        if (_areas == null)
        {
            return targets;
        }
        bool[] checkArea = new bool[_areas.Length];
        var fromArea = FindArea(fromPos);
		var toArea = FindArea(toPos);
		// Resets the stop flag used only by ScanDeepRecursive.
		_stop = false;
		targets = ScanWide(checkArea, fromArea, toArea);
		targets.Reverse();
		// If either end lies outside every area, or the target is unreachable, the list is just
		// the destination.
		targets.Add(toPos);
		// Exact Vector3 equality, or both positions in one area, report success.
		if(targets.Count > 1 || fromPos == toPos || (fromArea != null && fromArea == toArea))
		{
            result = true;
		}
		return targets;
	}
	
	private List<Vector3> ScanWide(bool[] checkArea, WaypointArea fromArea, WaypointArea toArea)
	{
		var targets = new List<Vector3>();
        // Either end outside every area yields no crossing points.
        if (fromArea == null || toArea == null)
        {
            return targets;
        }
		if(fromArea == toArea)
		{
			return targets;
		}
        Queue<WaypointArea> areasQueue = new Queue<WaypointArea>();
        // Add fromArea to queue.
        areasQueue.Enqueue(fromArea);
		WaypointArea currentArea = null;
		
        // Scanning while queue is not empty?
        while (areasQueue.Count > 0)
		{
            // Get current area.
            currentArea = areasQueue.Dequeue();
            // Mark current area as checked.
            checkArea[currentArea.index] = true;
            // If reached target area block.
			if(currentArea == toArea) break;
            // Scan forward area, find some closed and not checked.
            SetupNextArea(currentArea.forwardArea, currentArea, currentArea.forwardPoint, checkArea, areasQueue);
            // Scan backward area, find some closed and not checked.
            SetupNextArea(currentArea.backwardArea, currentArea, currentArea.backwardPoint, checkArea, areasQueue);
            // Scan right area, find some closed and not checked.
            SetupNextArea(currentArea.rightArea, currentArea, currentArea.rightPoint, checkArea, areasQueue);
            // Scan left area, find some closed and not checked.
            SetupNextArea(currentArea.leftArea, currentArea, currentArea.leftPoint, checkArea, areasQueue);
        }
        // If reached target area not found.
        if (currentArea != toArea) return targets;
        // Scan areas that was checked, from end to start.
        while (currentArea != fromArea)
        {
            // For a route A→B→C this adds C's entry point and then B's; after FindPath reverses
            // the list, the order is B, C, destination.
            targets.Add(currentArea.linkPoint);
            currentArea = currentArea.previousArea;
        }
        return targets;
	}
	
    /// <summary>
    /// Ignores a missing neighbour, a missing link transform, or an area already dequeued. The
    /// crossing point stored is the local position of the current area's side transform.
    /// </summary>
    private void SetupNextArea(WaypointArea nextArea, WaypointArea currentArea, Transform linkPoint, bool[] checkArea, Queue<WaypointArea> areasQueue)
	{
        // If forward area not setuped.
        if (nextArea != null && linkPoint != null && !checkArea[nextArea.index])
        {
            nextArea.previousArea = currentArea;
            nextArea.linkPoint = linkPoint.localPosition;
			areasQueue.Enqueue(nextArea);
        }
	}

	/// <summary>
	/// Depth-first search that tries forward, backward, right and left in order. The target area
	/// returns true without being marked, and each frame adds its exit point while unwinding, so
	/// points come out from target back to start. Once found, _stop makes every later call return
	/// false.
	/// </summary>
	private bool ScanDeepRecursive(bool[] checkArea, WaypointArea currentArea, int targetIndex, List<Vector3> targets)
	{
        if (currentArea == null)
        {
            return false;
        }
        if (checkArea[currentArea.index])
        {
            return false;
        }
        if (_stop)
		{
			return false;
		}
		if(currentArea.index == targetIndex)
		{
			return true;
		}
		checkArea[currentArea.index] = true;
		bool find = false;
		// The assignment inside each condition records whether that branch reached the target.
		if (find = ScanDeepRecursive(checkArea, currentArea.forwardArea, targetIndex, targets))
        {
            targets.Add(currentArea.forwardPoint.localPosition);
        }
        else if (find = ScanDeepRecursive(checkArea, currentArea.backwardArea, targetIndex, targets))
        {
            targets.Add(currentArea.backwardPoint.localPosition);
        }
        else if (find = ScanDeepRecursive(checkArea, currentArea.rightArea, targetIndex, targets))
        {
            targets.Add(currentArea.rightPoint.localPosition);
        }
        else if (find = ScanDeepRecursive(checkArea, currentArea.leftArea, targetIndex, targets))
        {
            targets.Add(currentArea.leftPoint.localPosition);
        }
        if(find)
		{
			_stop = true;
		}
		return find;
	}


    /// <summary>
    /// Walks forward links when the target area has the higher index and backward links when it has
    /// the lower one, adding each side point. It stops at the target or at a missing link and
    /// always reports true. Both positions must lie inside areas.
    /// </summary>
    public List<Vector3> FindPath_(Vector3 fromPos, Vector3 toPos, out bool result)
    {
        var targets = new List<Vector3>();
        var fromArea = FindArea(fromPos);
		var toArea = FindArea(toPos);
		var currentArea = fromArea;
		if(fromArea.index < toArea.index)
		{
			while(currentArea != toArea && currentArea.forwardArea != null)
			{
				if (currentArea.forwardPoint != null)
				{
					targets.Add(currentArea.forwardPoint.localPosition);
				}
				currentArea = currentArea.forwardArea;
			}
		}
		else
		if(fromArea.index > toArea.index)
		{
			while(currentArea != toArea && currentArea.backwardArea != null)
			{
				if (currentArea.backwardPoint != null)
				{
					targets.Add(currentArea.backwardPoint.localPosition);
				}
				currentArea = currentArea.backwardArea;
			}
		}
		targets.Add(toPos);
		result = true;
		return targets;
    }
	
	/// <summary>
	/// Returns the first area in array order whose bounds contain pos, or null; _areas must be set,
	/// which FindPath checks before calling.
	/// </summary>
	private WaypointArea FindArea(Vector3 pos)
	{
		foreach (WaypointArea _area in _areas)
		{
            if (_area.Contains(pos)) {
                return _area;
            }
		}
        return null;
	}
	
	private void Awake()
	{
        // Without a navigation object, _areas stays null and FindPath returns an empty list.
        if (navigation == null)
        {
            return;
        }
        _areas = navigation.GetComponentsInChildren<WaypointArea>();
        for (int i = 0; i < _areas.Length; i++)
        {
            _areas[i].index = i;
        }
	}
}
