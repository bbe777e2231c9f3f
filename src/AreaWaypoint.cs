using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rectangular walking area, linked to its neighbours through the lines it shares with them.
/// </summary>
public class AreaWaypoint : MonoBehaviour
{
	/// <summary>
	/// One neighbour and the line that leads into it.
	/// </summary>
	[Serializable]
	public class AreaLink
	{
		public AreaWaypoint area;
		public LinkLine line;
	}

	public Transform topLeft;
	public Transform bottomRight;
	public List<AreaLink> links = new List<AreaLink>();

	private int _index;
	private Vector3 _linkPoint = Vector3.zero;
	private AreaWaypoint _previousArea;

	public int index
	{
		get { return _index; }
		set { _index = value; }
	}

	/// <summary>
	/// Where the path of the current search enters this area.
	/// </summary>
	public Vector3 linkPoint
	{
		get { return _linkPoint; }
		set { _linkPoint = value; }
	}

	/// <summary>
	/// The area the current search came from.
	/// </summary>
	public AreaWaypoint previousArea
	{
		get { return _previousArea; }
		set { _previousArea = value; }
	}

	/// <summary>
	/// Tests pos against the world rectangle of the two corners, edges included; z is ignored.
	/// </summary>
	public bool Contains(Vector3 pos)
	{
		Vector3 tl = topLeft.position;
		Vector3 br = bottomRight.position;
		return pos.x >= Mathf.Min(tl.x, br.x) && pos.x <= Mathf.Max(tl.x, br.x)
			&& pos.y >= Mathf.Min(tl.y, br.y) && pos.y <= Mathf.Max(tl.y, br.y);
	}
}
