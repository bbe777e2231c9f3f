/*
 * Finds a path between two positions across the AreaWaypoint regions under a navigation object.
 * FindPath finds the area holding each end, then ScanWide runs a breadth-first search over each
 * area's links, storing on every reached area the area it came from and a crossing point on the
 * shared link line. Walking previousArea back from the target gives the crossing points in
 * reverse; they are flipped and the destination is appended. Areas are collected and numbered in
 * Start in dev context, or otherwise by LinkStageInit and then ComponentStageInit. Search state is
 * written onto the area objects, so each search overwrites the last one's previousArea and
 * linkPoint.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using Service;

[Serializable]
public class AreaWaypointController : PathFindingController, ILinkStageInit, IComponentStageInit
{
	public GameObject navigation = null;
	
	private AreaWaypoint[] _areas;
	
	public override List<Vector3> FindPath(Vector3 fromPos, Vector3 toPos, out bool result)
	{
		var targets = new List<Vector3>();
		// Indexed by each area's index, so areas must have been numbered by Start or
		// ComponentStageInit before a search.
		bool[] checkArea = new bool[_areas != null ? _areas.Length : 0];
		var fromArea = FindArea(fromPos);
		var toArea = FindArea(toPos);
        result = false;
		// Destination outside every area: empty list and result false.
		if(toArea == null)
		{
			return targets;
        }
		// Start outside every area: the path is just the destination, but result stays false.
		if(fromArea == null)
		{
			targets.Add(toPos);
            return targets;
        }
		// Seeds the end areas with the real positions: ScanWide projects from fromArea.linkPoint,
		// and the target's crossing uses toArea.linkPoint as the far end of its segment.
		fromArea.linkPoint = fromPos;
		toArea.linkPoint = toPos;
		targets = ScanWide(checkArea, fromArea, toArea);
		// ScanWide collects points from target back to start, so they are reversed into walking
		// order.
		targets.Reverse();
		targets.Add(toPos);
		// Success means at least one crossing point plus the destination, both ends in one area,
		// or fromPos.Compare(toPos) holding. An unreachable target leaves only the destination in
		// the list, with result false.
		if(targets.Count > 1 || fromArea == toArea || fromPos.Compare(toPos))
		{
            result = true;
		}
		return targets;
	}
	
	/// <summary>
	/// Breadth-first search that returns the crossing points from target back toward the start,
	/// excluding the start area; it returns empty when both ends share an area or the target is
	/// never reached.
	/// </summary>
	private List<Vector3> ScanWide(bool[] checkArea, AreaWaypoint fromArea, AreaWaypoint toArea)
	{
		var targets = new List<Vector3>();
		if(fromArea == toArea)
		{
            return targets;
        }
        Queue<AreaWaypoint> areasQueue = new Queue<AreaWaypoint>();
        // Add fromArea to queue.
        areasQueue.Enqueue(fromArea);
		var currentArea = default(AreaWaypoint);
		
        // Scanning while queue is not empty?
        while (areasQueue.Count > 0)
		{
            // Get current area.
            currentArea = areasQueue.Dequeue();
            // Mark current area as checked.
            checkArea[currentArea.index] = true;
            // If reached target area block.
            if(currentArea == toArea) break;
            // Scan links of current area, find some closed and not checked.
            foreach(var link in currentArea.links)
			{
                // Setup found area.
                SetupNextArea(link.area, currentArea, link.line, checkArea, areasQueue, toArea);
            }
        }
        // If reached target area not found.
        if(currentArea != toArea) return targets;
        // Scan areas that was checked, from end to start.
        while (currentArea != fromArea)
        {
            // Each area on the chain adds the point where the path enters it, so the start area
            // adds none.
            targets.Add(currentArea.linkPoint);
            currentArea = currentArea.previousArea;
        }
        return targets;
	}
	
	/// <summary>
	/// Ignores a missing neighbour, a missing link line, or an area already dequeued. Areas are
	/// marked only when dequeued, so an area still waiting in the queue can be reached again and
	/// have its previousArea and linkPoint replaced.
	/// </summary>
	private void SetupNextArea(AreaWaypoint nextArea, AreaWaypoint currentArea, LinkLine linkLine, bool[] checkArea, Queue<AreaWaypoint> areasQueue, AreaWaypoint toArea)
	{
        // If link area not setuped.
        if (nextArea != null && linkLine != null && !checkArea[nextArea.index])
        {
            nextArea.previousArea = currentArea;
            // If next area is not target area.
            if(nextArea != toArea)
            {
                // For a pass-through area the crossing is the point on the link line closest to
                // the previous crossing point.
                nextArea.linkPoint = _CalculateLinkPoint(linkLine.startPoint.transform.position,
                    linkLine.endPoint.transform.position, currentArea.linkPoint);
            }
            // If next area is target area.
            else {
                // For the target area the crossing is where the segment from the previous crossing
                // point to the destination cuts the link line.
                nextArea.linkPoint = _CalculateLinkPoint(linkLine.startPoint.transform.position,
                    linkLine.endPoint.transform.position, currentArea.linkPoint, nextArea.linkPoint);
            }
            areasQueue.Enqueue(nextArea);
        }
	}
	
	/// <summary>
	/// Projects p onto segment a–b and clamps the result to the ends. With a=(0,0), b=(4,0):
	/// p=(1,3) gives (1,0), p=(-2,1) gives a, and p=(6,1) gives b. A zero-length segment normalizes
	/// to zero, so the result is a.
	/// </summary>
	private Vector2 _CalculateLinkPoint(Vector2 a, Vector2 b, Vector2 p)
	{
		Vector2 target = Vector2.zero;
	    Vector2 ab = b - a;
	    Vector2 ap = p - a;
	    Vector2 ab_norm = ab.normalized;
	    float ab_ap = Vector2.Dot(ab_norm, ap);
	    target = ab_ap * ab_norm + a;
		if (ab_ap < 0) target = a;
		if (ab_ap > ab.magnitude) target = b;
		return target;
	}
	
	/// <summary>
	/// Intersects segment p1–p2 with segment p3–p4 using line equations A·x+B·y+C. f1 and f2 give
	/// the sides of p1 and p2 relative to line p3–p4, and u1 and u2 give the sides of p3 and p4
	/// relative to line p1–p2. Example: p1=(0,0), p2=(4,0), p3=(2,-1), p4=(2,1) gives f1=4, f2=-4
	/// and m=0.5, so the result is (2,0).
	/// </summary>
	private Vector2 _CalculateLinkPoint(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
        Vector2 p2p1 = p2 - p1;
        Vector2 p4p3 = p4 - p3;
        float A1 = -p2p1.y;
        float B1 = p2p1.x;
        float C1 = -(A1 * p1.x + B1 * p1.y);
        float A2 = -p4p3.y;
        float B2 = p4p3.x;
        float C2 = -(A2 * p3.x + B2 * p3.y);
        float f1 = (A2 * p1.x + B2 * p1.y + C2);
        float f2 = (A2 * p2.x + B2 * p2.y + C2);
        float u1 = (A1 * p3.x + B1 * p3.y + C1);
        float u2 = (A1 * p4.x + B1 * p4.y + C1);
        // No strict crossing, including touching or parallel cases: returns whichever link-line
        // end is nearer p3, the previous crossing point, with p1 winning a tie.
        if (f1 * f2 >= 0 || u1 * u2 >= 0)
        {
            float r1 = Vector2.Distance(p3, p1);
            float r2 = Vector2.Distance(p3, p2);
            if(r1 > r2)
            {
                return p2;
            }
            return p1;
        }
        float m = f1 / (f1 - f2);
        Vector2 s = p1 + m * p2p1;
        return s;
	}
	
	/// <summary>
	/// Returns the first area in array order whose bounds contain pos, or null before any areas are
	/// collected.
	/// </summary>
	private AreaWaypoint FindArea(Vector3 pos)
	{
		if (_areas == null)
        {
            return null;
        }
		foreach (AreaWaypoint _area in _areas)
		{
            if (_area.Contains(pos)) {
                return _area;
            }
		}
        return null;
	}
	
	private void Awake()
	{
    }
		
	/// <summary>
	/// Outside dev context this returns at once and setup is left to the context stages registered
	/// by InitContext.
	/// </summary>
	private void Start()
	{
        if(!ContextService.dev)
        {
			return;
		}
        // Falls back to the navigation controller registered in GameService.
        if (navigation == null && GameService.instance.navigationController != null)
        {
            navigation = GameService.instance.navigationController.gameObject;
        }
        if (navigation == null)
		{
			return;
		}
        _areas = navigation.GetComponentsInChildren<AreaWaypoint>();
		for (int i = 0; i < _areas.Length; i++)
		{
			_areas[i].index = i;
        }
    }
	public void InitContext()
	{
		_InitContext();
	}
	
	private void _InitContext()
	{
		// Registers for both stages: the link stage collects the areas and the component stage
		// numbers them.
		ContextService.instance.AddStage((ILinkStageInit)this);
		ContextService.instance.AddStage((IComponentStageInit)this);
	}
	
	public void LinkStageInit()
	{
		if (navigation == null)
        {
            // Falls back to the navigation controller registered in GameService.
            navigation = GameService.instance.navigationController.gameObject;
        }
        if (navigation == null)
		{
			return;
		}
        _areas = navigation.GetComponentsInChildren<AreaWaypoint>();
	}
	
	public void ComponentStageInit()
	{
        // If the link stage found no navigation object, there is nothing to number and every
        // search behaves as if no areas exist.
        if (_areas == null)
		{
			return;
		}
		for (int i = 0; i < _areas.Length; i++)
		{
			_areas[i].index = i;
        }
	}
}
