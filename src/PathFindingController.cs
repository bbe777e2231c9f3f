using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the walking path finders: gives the waypoints from one point to another.
/// </summary>
public abstract class PathFindingController : MonoBehaviour
{
	/// <summary>
	/// The list ends at toPos; result tells whether a route was found.
	/// </summary>
	public abstract List<Vector3> FindPath(Vector3 fromPos, Vector3 toPos, out bool result);
}
