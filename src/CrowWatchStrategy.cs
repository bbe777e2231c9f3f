/*
 * Keeps the crow watching for a while. _Start takes watchingTime as the duration, fetches the task
 * controller's 3D animation target and starts CrowSkinController watching the scene object named
 * gg_3d. _Update times out as CrowPeckStrategy does, and _Stop ends the watch.
 */
using UnityEngine;
using Service;

public class CrowWatchStrategy : PetStrategy {

	private float _time;
	private float _timeDelta;
	private float _timeCompensation;
	private float _timeCounter;

	private IPetCrow _crow;
	protected PetCrow crow;

	private GameObject target;

	public CrowWatchStrategy()
	{
	}

	#region implemented abstract members of PetStrategy

	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowWatch; }}

	public override void AdditionalAction ()
	{
		// _timeDelta comes only from Init(time, timeDelta); _Init leaves it untouched.
		this._timeCompensation += this._timeDelta;
	}

	protected override bool _Init ()
	{
		crow = (this.pet as PetCrow);
		return base._Init ();
	}
	
	public bool Init(float time, float timeDelta)
	{
		this._time = time;
		this._timeDelta = timeDelta;
		this._timeCompensation = 0f;
		this._timeCounter = 0f;
		return true;
	}
	
	protected override void _Start()
	{
		base._Start();
		// Overrides any time given to Init; the counters are not reset here.
		_time = crow.data.watchingTime;

		TaskController taskController = PlayerService.instance.taskController;
		_3DAnimationController controller = taskController._animationController as _3DAnimationController;
		target = controller.targetObject;
		
		CrowSkinController.Instance.StartWatch(GameObject.Find("gg_3d"));
	}
	
	protected override void _Update()
	{
		this._timeCounter += Time.deltaTime;
		if ((this._timeCounter - this._timeCompensation) >= this._time)
		{
			Complete();
		}
	}
	
	protected override void _Stop()
	{
		base._Stop();
		CrowSkinController.Instance.StopWatch();
	}
	#endregion
}
