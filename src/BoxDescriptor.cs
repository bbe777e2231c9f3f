/*
 * Serializable description of a box: its side, positions, and a postfix derived from the side.
 */
using UnityEngine;

[System.Serializable]
public class BoxDescriptor
{
	public Sides side;
	public Vector3 position;

	[HideInInspector]
	public int neighborIndex;

	public Vector3 productPosition = Vector3.zero;

	public string postfix
	{
		get {
			// LEFT and RIGHT both give ".90". A side outside the four cases gives "0" with no dot.
			switch (side)
			{
			case Sides.UP:
				return ".180";
			case Sides.DOWN:
				return ".0";
			case Sides.LEFT:
				return ".90";
			case Sides.RIGHT:
				return ".90";

			default:
				return "0";
			}
		}
	}
}
