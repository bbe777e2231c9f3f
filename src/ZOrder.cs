using UnityEngine;

/// <summary>
/// Depth offset of an object: z follows y, and _depth is added to it so that objects at the same
/// height still sort.
/// </summary>
public class ZOrder : MonoBehaviour
{
	public float _depth;
}
