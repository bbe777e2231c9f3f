/*
 * Draws a sphere gizmo of the given radius and color at this object's position in the editor.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public float radius = 5.0f;
	public Color color = Color.red;
	private void OnDrawGizmos()
	{
		Gizmos.color = color;
		Gizmos.DrawSphere(transform.position, radius);
	}
}
