using UnityEngine;

/// <summary>
/// The NPC's speech bubble. It moves through its movement controller and remembers where it stood
/// before the first placement, so it can go back there.
/// </summary>
public class NPCReplica : Movable
{
	public UILabel label;

	private bool _initedBasePosition;
	private Vector3 _basePosition;

	/// <summary>
	/// Setting it records the current local position as the base; clearing it puts the replica back
	/// on that base.
	/// </summary>
	public bool initedBasePosition
	{
		get { return _initedBasePosition; }
		set
		{
			if (value && !_initedBasePosition)
			{
				_basePosition = cachedTransform.localPosition;
			}
			else if (!value && _initedBasePosition)
			{
				cachedTransform.localPosition = _basePosition;
			}
			_initedBasePosition = value;
		}
	}
}
