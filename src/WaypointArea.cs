/*
 * Rectangular navigation area with up to four neighbour areas and, for each side, a transform
 * marking where a path crosses into that neighbour. WaypointsController reads these links and
 * stores its search state in index, previousArea and linkPoint.
 */
using System;
using UnityEngine;
using Service;
public class WaypointArea : MonoBehaviour
{
    public int index { get; set; }
	public Transform topLeft;
	public Transform bottomRight;
	public WaypointArea forwardArea;
	public WaypointArea backwardArea;
	public WaypointArea rightArea;
	public WaypointArea leftArea;
	[HideInInspector]
	public WaypointArea previousArea;
	public Transform forwardPoint;
	public Transform backwardPoint;
	public Transform rightPoint;
	public Transform leftPoint;
	[HideInInspector]
    public Vector3 linkPoint = Vector3.zero;
	private bool _chached = false;
	private Rect _chachedBound;
	
	public bool Contains(Vector3 pos)
	{
        // The bounds are built once from the corners' local positions and then cached, so moving
        // the corners later has no effect. Example: topLeft (0,10) and bottomRight (20,0) give
        // Rect(0,0,20,10); the containment test uses only x and y of pos.
        if (!_chached)
        {
            _chachedBound = new Rect(
                topLeft.localPosition.x,
                bottomRight.localPosition.y,
                bottomRight.localPosition.x - topLeft.localPosition.x,
                topLeft.localPosition.y - bottomRight.localPosition.y
            );
            _chached = true;
        }
        if (_chachedBound.Contains(pos))
        {
            return true;
        }
        return false;
	}
}
