/// <summary>
/// Seven crow animation kinds; flying is split into start, idle and finish.
/// </summary>
public enum CrowAnimationType
{	
		BITE,
		JUMP,
		SCARE,
		ROTATE_HEAD,
		FLY_START,
		FLY_IDLE,
		FLY_FINISH
}
