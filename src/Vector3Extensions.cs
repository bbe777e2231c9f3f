using UnityEngine;

/// <summary>
/// Vectors are stored as float arrays in saves; these turn them into arrays and back, and compare
/// them with a tolerance.
/// </summary>
public static class Vector3Extensions
{
	public static float[] ToArray(this Vector3 v)
	{
		return new float[] { v.x, v.y, v.z };
	}

	/// <summary>
	/// Returns the vector held in arr; v itself is not changed, so callers assign the result.
	/// </summary>
	public static Vector3 ToVector3(this Vector3 v, float[] arr)
	{
		return new Vector3(arr[0], arr[1], arr[2]);
	}

	/// <summary>
	/// True when every component matches within Mathf.Approximately.
	/// </summary>
	public static bool Compare(this Vector3 v, Vector3 other)
	{
		return Mathf.Approximately(v.x, other.x) && Mathf.Approximately(v.y, other.y) && Mathf.Approximately(v.z, other.z);
	}

	public static Vector2 ToVector2(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}
