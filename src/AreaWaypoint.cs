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

	public int index { get; set; }
	public Transform topLeft;
	public Transform bottomRight;
	public List<AreaLink> links = new List<AreaLink>();
	/// <summary>
	/// Where the path of the current search enters this area.
	/// </summary>
	[HideInInspector]
	public Vector3 linkPoint = Vector3.zero;
	/// <summary>
	/// The area the current search came from.
	/// </summary>
	[HideInInspector]
	public AreaWaypoint previousArea;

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
