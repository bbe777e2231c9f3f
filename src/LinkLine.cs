using UnityEngine;

/// <summary>
/// The segment two walking areas share; a path crosses from one area to the other on it.
/// </summary>
public class LinkLine : MonoBehaviour
{
	public Transform startPoint;
	public Transform endPoint;
}
