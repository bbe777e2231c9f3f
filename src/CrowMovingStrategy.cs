/*
 * Flies the crow along a list of waypoints and is the base for the crow's other moving strategies,
 * which only choose the route and flags in _Init. Init stores the route, and _Start sets the speed
 * and calls _NextTarget. Each onArrived from the movement controller calls _NextTarget again,
 * which plays the takeoff clip, hands out the next waypoint or plays the landing clip, and
 * completes once nothing is left. _Stop clears the route so that Init can accept a new one.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class CrowMovingStrategy : PetStrategy {

	private PetMovementController _movementController;

	private List<Vector3> _wayPoints;
	/// <summary>
	/// Index of the waypoint last handed out; it is -1 before the first.
	/// </summary>
	private int _currentPointIndex = -1;

	private float _speed = 1.0f;

	private bool _landing;
	private bool _takeoff;
	
	protected IPetCrow _crow;
	protected PetCrow crow;

	public CrowMovingStrategy()
	{
	}

	#region implemented abstract members of PetStrategy
	
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowMoving; } }

	public bool Init(List<Vector3> wayPoints, bool landing, bool takeoff, float speed)
	{
		// Rejects a second route until _Stop has cleared the current one.
		if(_wayPoints != null) {return false;}
		if(wayPoints == null) {return false;}
		if(wayPoints.Count == 0) {return false;}

		_speed = speed;
		_landing = landing;
		_takeoff = takeoff;
		_wayPoints = wayPoints;
		_currentPointIndex = -1;

		return true;
	}

	protected Vector3 _RandomPosition()
	{
		return _RandomPosition(Vector3.zero, -1, -1, -1, -1);
	}

	/// <summary>
	/// Picks a random field cell and returns its world position; a limit of -1 means the full range
	/// from 1 to the field's columns or rows. Random.Range on ints excludes the maximum, hence the
	/// +1, and the result is clamped into the field: wMin 10 and wMax 30 on a 20-column field can
	/// give 30, which is clamped to 19. If pos is off the field or the cell has no world position,
	/// pos comes back unchanged.
	/// </summary>
	protected Vector3 _RandomPosition(Vector3 pos, int wMin, int wMax, int hMin, int hMax)
	{
		GFieldController gFieldController = Service.GFieldService.instance.gFieldController;
		int fRow = 0;
		int fColumn = 0;
		if(gFieldController.WorldPositionToFieldPosition(pos, out fColumn, out fRow))
		{
			if(wMin == -1) { wMin = 1; }
			if(wMax == -1) { wMax = gFieldController.gField.columns; }
			if(hMin == -1) { hMin = 1; }
			if(hMax == -1) { hMax = gFieldController.gField.rows; }

			int column = Random.Range(wMin, wMax + 1);
			int row = Random.Range(hMin, hMax + 1);
			
			if(column < 0) {column = 0;}
			if(column >= gFieldController.gField.columns) { column = gFieldController.gField.columns - 1; }
			if(row < 0) { row = 0; }
			if(row >= gFieldController.gField.rows) { row = gFieldController.gField.rows - 1; }

			if(gFieldController.FieldPositionToWorldPosition(row, column, out pos))
			{
				return pos;
			}
		}
		return pos;	
	}
		
	public static Vector3 _SideToPosition(AttackingSideTypes side)
	{
		// Off-screen points: on a 1920x1080 screen, halfWidth 960 plus shift 600 gives x of ±1560,
		// and halfHeight 540 plus minShift 200 gives y of ±740, so TopLeft is (-1560, 740).
		int shift = 600;
		int minShift = 200;
		int halfWidth = Screen.width / 2;
		int halfHeight = Screen.height / 2;
		
		int minWidth = -(halfWidth + shift);
		int maxWidth = halfWidth + shift;
		int minHeight = -(halfHeight + minShift);
		int maxHeight = halfHeight + minShift;
		
		switch(side)
		{
		case AttackingSideTypes.TopLeft: return new Vector3(minWidth, maxHeight, 0);
		case AttackingSideTypes.Top: return new Vector3(0, maxHeight, 0);
		case AttackingSideTypes.TopRight: return new Vector3(maxWidth, maxHeight, 0);
		case AttackingSideTypes.Right: return new Vector3(maxWidth, 0, 0);
		case AttackingSideTypes.BottomRight: return new Vector3(maxWidth, minHeight, 0);
		case AttackingSideTypes.Bottom: return new Vector3(0, minHeight, 0);
		case AttackingSideTypes.BottomLeft: return new Vector3(minWidth, minHeight, 0);
		case AttackingSideTypes.Left: return new Vector3(minWidth, 0, 0);
		// Any and unlisted values fall back to bottom-left.
		default: return new Vector3(minWidth, minHeight, 0);
		}
	}
	
	protected override void _AddHandlers()
	{
		this._movementController = this._pet.movementController;
		this._movementController.onArrived += this._OnArrived;
	}
	
	protected override void _RemoveHandlers()
	{
		this._movementController.onArrived -= this._OnArrived;
	}
	
	protected override void _Start()
	{
		if(!jg)
		{
			return;
		}

		this.pet.moving = true;
		this._crow = (this.pet as IPetCrow);
		this.pet.movable.speed = this._speed;
		this._NextTarget();
	}
	
	protected override void _Complete()
	{
		this._landing = false;
		this._takeoff = false;
	}
	
	protected override void _Stop()
	{
		this.pet.moving = false;
		// Clearing the route lets Init accept a new one, as CrowMovingToTargetPlantStrategy does
		// when it retargets.
		this._wayPoints = null;
	}
	
	private void _OnArrived()
	{
		// Arrivals before _Start are ignored.
		if (!this._started)
		{
			return;
		}
		this._NextTarget();
	}
	
	private bool _TryToGetTarget(out Vector3 target)
	{
		target = Vector3.zero;

		// With one waypoint, the first call moves the index from -1 to 0; the second call finds 0
		// equal to Count-1 and returns false.
		if(_currentPointIndex == _wayPoints.Count - 1)
		{
			return false;
		}
		
		_currentPointIndex++;
		
		target = _wayPoints[_currentPointIndex];
		
		return true;
	}
		
	private void _TakeoffCallback()
	{
		_takeoff = false;
		this.animationPrefix = crow.animationData[CrowAnimationType.FLY_IDLE].GetAnimationClip().name;
		crow.PlayAnimation(this.animationPrefix, true, 1f);
		this._NextTarget();
	}
	
	private void _LandingCallback()
	{
		_landing = false;
		// Only sets the prefix; no clip is played here.
		this.animationPrefix = crow.animationData[CrowAnimationType.JUMP].GetAnimationClip().name;
		this._NextTarget();
	}

	/// <summary>
	/// True once Init has given a route; _Start does nothing without one.
	/// </summary>
	private bool jg
	{
		get { return _wayPoints != null; }
	}

	private delegate void AnimationCallback();

	/// <summary>
	/// Takes the crow through its flight: the takeoff clip first when asked for, then one waypoint
	/// per arrival, then the landing clip when asked for; after that the strategy completes.
	/// </summary>
	protected void _NextTarget()
	{
		if(_takeoff)
		{
			this.animationPrefix = crow.animationData[CrowAnimationType.FLY_START].GetAnimationClip().name;
			// The float that PlayAnimation returns is the wait, so the callback fires after the
			// takeoff clip and clears _takeoff before the route starts.
			crow.StartCoroutine(_AfterAnimation(crow.PlayAnimation(this.animationPrefix, false, 1f), _TakeoffCallback));
			return;
		}

		Vector3 target;
		if(_TryToGetTarget(out target))
		{
			_movementController.FireTargetChanged(target, "CrowMovingStrategy._NextTarget");
			return;
		}

		if(_landing)
		{
			this.animationPrefix = crow.animationData[CrowAnimationType.FLY_FINISH].GetAnimationClip().name;
			crow.StartCoroutine(_AfterAnimation(crow.PlayAnimation(this.animationPrefix, false, 1f), _LandingCallback));
			return;
		}

		Complete();
	}

	/// <summary>
	/// Runs the callback once the clip has played, unless the strategy was stopped meanwhile.
	/// </summary>
	private System.Collections.IEnumerator _AfterAnimation(float duration, AnimationCallback callback)
	{
		yield return new WaitForSeconds(duration);
		if(!_stopped)
		{
			callback();
		}
	}

	#endregion
	#region implemented abstract members of PetStrategy
	#endregion
}
