using UnityEngine;

/// <summary>
/// Sorts a group of objects in depth: every ZOrder under the group gets z = y + its depth, the
/// same rule Movable follows, so lower objects come to the front. Init runs again whenever the
/// group changes.
/// </summary>
public class DeepGroupController : MonoBehaviour
{
	public void Init()
	{
		foreach (ZOrder zOrder in GetComponentsInChildren<ZOrder>())
		{
			Vector3 position = zOrder.transform.position;
			position.z = position.y + zOrder._depth;
			zOrder.transform.position = position;
		}
	}
}
