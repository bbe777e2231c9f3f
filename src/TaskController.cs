/*
 * Turns player commands into a queue of rotate, move and working tasks and runs them one at a
 * time. AddTasks picks the nearest working place, builds a path of move tasks to it and, when
 * allowed, adds a working task. Every task's completion and OnArrived call OnTaskCompleted, which
 * pulls the next task or arms the idle animation. Numbered and check icons come from object
 * recyclers and are renumbered as the front icon is freed. The recyclers and icon queues must
 * exist, set up by _Start or ComponentStageInit, before icons are shown or a scene is loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Service;
using Util;

public class TaskController: MovementController, IServiceStageInit {
	private const string ARRAY_TASKS = "_tasks";
	private const string CURRENT_TASK = "_currentTask";
	private const string INT32_LAST_ACTIVATED_ICON = "_lastActivatedIcon";
	private const string INT32_LAST_DEACTIVATED_ICON = "_lastDeactivatedIcon";
	private const string INT32_COUNT_WORKING = "_countWorking";
	private const string ARRAY_ICON_CHECK_POSITION = "_iconChecks";
	private const string ARRAY_ICON_NUMBERS_POSITION = "_iconNumbers";

	/// <summary>
	/// When true, AddMoveToTask searches the field grid with FindPath instead of asking the
	/// waypoint controller.
	/// </summary>
	public bool DEV_BFSPathFinding = false;
	public float waitForIdleSeconds = 3.0f;
	/// <summary>
	/// AddWorkingTask returns null once _countWorking reaches this value.
	/// </summary>
	public int maxWorkingTasks = 10;
	public float walkSpeed = 200;
	public float runSpeed = 400;
	public string playerTipsPrefabName = "gui.tips.player.prefab";
	public Vector3 playerTipsPosition = Vector3.zero;
	public float playerTipsDuration = 1f;
	public List<RawGField.GameCellType> _allowedCells;
	public Movable _movable;
	public TimeController playerTipsTimeController;
	public UIAtlas playerHelpTipsAtlas;

	/// <summary>
	/// _tasks holds the execution order; _tasksMoveTo and _tasksWorking hold only the move and
	/// working tasks, and OnTaskCompleted dequeues them in step with _tasks.
	/// </summary>
	protected Queue<ActionTask> _tasks = new Queue<ActionTask>();
	protected Queue<TaskMoveTo> _tasksMoveTo = new Queue<TaskMoveTo>();
	protected Queue<TaskWorking> _tasksWorking = new Queue<TaskWorking>();
	protected ActionTask _currentTask;
	/// <summary>
	/// Queue order matches the shown numbers: the front icon is number 1.
	/// </summary>
	protected Queue<TaskIcon> _iconNumbersQueue;
	/// <summary>
	/// Saved with the scene and reset to -1 by DeactivateAllIcons.
	/// </summary>
	protected int _lastActivatedIcon = -1;
	protected int _lastDeactivatedIcon = -1;
	protected int _countWorking = 0;

	[HideInInspector]
	public bool _isRunning = true;

	public RotationController _rotationController;

	private string _currentIdle = string.Empty;

	private ObjectRecycler _recyclerChecks;
	private ObjectRecycler _recyclerNumbers;
	private Queue<GameObject> _iconCheckQueue;
	private PathFindingController _pathFindingController;
	/// <summary>
	/// Position the character will reach after all queued moves, so new paths start from there;
	/// AddMoveToTask moves it to its last target, and AbortTaskQueue and start-up reset it to the
	/// current position.
	/// </summary>
	private Vector3 _lastPosition;
	/// <summary>
	/// _startIdle means idling may begin once the hands are empty; _idle means the _Idle coroutine
	/// is running.
	/// </summary>
	private bool _startIdle = false;
	private bool _idle = false;
	/// <summary>
	/// Offset added per icon already stacked at the same place: with two icons there, a new one is
	/// placed at shift * 2 = (20, 20, 20).
	/// </summary>
	private Vector3 shift = new Vector3(10, 10, 10);
	private string _previousAnimationName;

	private PlayerTips _playerTips;
	/// <summary>
	/// Built once on first use, so later changes to allowedCells do not reach the cache.
	/// </summary>
	private List<int> _cachedAllowedCells;


	public string previousAnimationName {
		get {	return _previousAnimationName; }
		set {
			_previousAnimationName = value;
		}
	}

	public int countWorking { get { return _countWorking; } }

	public Movable movable {
		get {
			if (_movable == null) {
				_movable = GetComponent<Movable>();
			}
			return _movable;
		}
	}

	public bool running {
		get { return _isRunning; }
		set {
			_isRunning = value;
			movable.speed = _isRunning ? runSpeed : walkSpeed; 
		}
	}

	public List<TaskWorking> workingTasks {
		// Returns a copy, so callers cannot change the queue.
		get { return new List<TaskWorking>(_tasksWorking.ToArray()); }
	}

	public List<TaskMoveTo> moveToTasks {
		get { return new List<TaskMoveTo>(_tasksMoveTo.ToArray()); }
	}

	public List<RawGField.GameCellType> allowedCells {
		get {
			if (_allowedCells == null) _allowedCells = new List<RawGField.GameCellType>();
			return _allowedCells;
		}
	}

	private List<int> cachedAllowedCells {
		get {
			if (_cachedAllowedCells == null) _cachedAllowedCells = _InitCache(allowedCells);
			return _cachedAllowedCells;
		}
		
	}

	private PlayerTips playerTips {
		get {
			if (_playerTips == null) {
				// The loaded tips object is parented under this character at playerTipsPosition
				// with unit scale, hidden, and its arrow's starting scale recorded.
				var prefab = ResourcesService.instance.resourceManager.LoadFromResources( playerTipsPrefabName ) as GameObject;
				_playerTips = prefab.GetComponent<PlayerTips>();
				_playerTips.cachedTransform.parent = cachedTransform;
				_playerTips.cachedTransform.localPosition = playerTipsPosition;
				_playerTips.cachedTransform.localScale = Vector3.one;

				_playerTips.HideTips();

				_playerTips.baseArrowScale = _playerTips.spriteArrow.transform.localScale;
			}
			return _playerTips;
		}
	}

	/// <summary>
	/// Asks the target for a help type from the held tools; None shows nothing, other types map to
	/// a sprite name in playerHelpTipsAtlas.
	/// </summary>
	public void ShowHelp(ActionController targetActionController, Tool[] hands) {
		var helpType = targetActionController.HelpTipsType(hands);
		if( helpType == PlayerHelpTipsTypes.None)
			return;
		ShowHelp(helpType);
	}

	public void ShowHelp(PlayerHelpTipsTypes helpType) {
		ShowHelp( GameService.SPlayerHelpTipsType2SpriteName(helpType) );
	}

	public void ShowHelp(string spriteName) {
		ShowHelp( playerHelpTipsAtlas, spriteName );
	}

	/// <summary>
	/// Lets the target supply both atlas and sprite; nothing is shown when it returns false.
	/// </summary>
	public void ShowHelp(ActionController targetActionController ) {

		UIAtlas atlas = null;
		string spriteName = null;

		if( targetActionController.HelpTipsType(null, out atlas, out spriteName) ) {
			ShowHelp(atlas, spriteName);
		}
	}

	public void ShowHelp(UIAtlas atlas, string spriteName ) {
		if( atlas == null )
			return;

		// Stops any running timer before its callbacks are replaced; onStart shows the tip and
		// sets onFinish to hide it after playerTipsDuration.
		playerTipsTimeController.StopTimer();
		playerTipsTimeController.onStart = tc =>{
			playerTips.Init( atlas, spriteName );
			playerTips.ShowTips();
			tc.onFinish = _ => {
				playerTips.HideTips();
			};
		};

		playerTipsTimeController.StartTimer( 0, playerTipsDuration );
	}

	public void AbortRotation() {
		if (_rotationController != null) {
			_rotationController.FireAbortRotation("TaskController.OnAbortRotation");
		}
	}

	#region MovementController
	/// <summary>
	/// Reaching a move target counts as finishing the current task.
	/// </summary>
	public override void OnArrived() {
	    base.OnArrived();
		OnTaskCompleted();
	}
	#endregion

	/// <summary>
	/// Leaves _currentTask unchanged when the queue is empty; OnTaskCompleted assigns the null
	/// result itself.
	/// </summary>
	public ActionTask NextTask() {
		if (_tasks.Count > 0) {
			_currentTask = _tasks.Dequeue() as ActionTask;
			_currentTask.Init();
			
			return _currentTask;
		} else {
		    return null;
		}
	}

	public void AbortTaskQueue() { 
		// A current task whose Abort returns false keeps running; the queued tasks are dropped
		// either way.
		if (_currentTask != null) {
			if (_currentTask.Abort()) {
				_currentTask = null;
			}
		}
		
		// With no task left, seeds are hidden, idling is re-armed and _lastPosition is anchored
		// here so new paths start from the actual position.
		if (_currentTask == null) {
			if (sharedData!=null && sharedData.animationSwitcher!=null) {
				sharedData.animationSwitcher.ShowSeeds( false );
			}
			_idle = false;
			_startIdle = true;
			_lastPosition = cachedTransform.position;
			PlayStandAnimation();
		}

		foreach (IActionTask t in _tasks) {
			t.Abort();
		}
		_tasks.Clear();
		_tasksMoveTo.Clear();
		_tasksWorking.Clear();
		DeactivateAllIcons();
	}

	/// <summary>
	/// Returns the offset from toList, not a world position, whose basePlace + offset lies nearest
	/// fromPos. Example: fromPos (0,0,0), base (100,0,0), offsets (10,0,0) and (-10,0,0) give 110
	/// and 90, so (-10,0,0) wins. If every place is 10000 or farther, toList[0] is returned; an
	/// empty toList throws.
	/// </summary>
	private Vector3 _MinDistance(Vector3 fromPos, Vector3 toBasePos, Vector3[] toList) {
		var maxDist = 10000f;
		var nearest = toList[0];
		foreach (var toItem in toList) {
			var d = Vector3.Distance(fromPos, toBasePos + toItem);
			if (d < maxDist) {
				maxDist = d;
				nearest = toItem;
			}
		}
		return nearest;
	}

	public void AddTasks(Vector3 basePlace, Vector3[] targets, ActionController targetActionController, bool checkedAdded) {
		
		// added is set by AddWorkingTask, so a checked call skips targets already in the queue.
		if (checkedAdded && targetActionController.added)
			return;
		
		Vector3 min = cachedTransform.position;
		// Peek gives the oldest pending move target, used as the distance origin.
		if (_tasksMoveTo.Count > 0) {
            min = _tasksMoveTo.Peek().target;
		}
		// The working place nearest to where the character will stand.
		min = basePlace + _MinDistance(min, basePlace, targets);

        // Called with ref min because a path search may switch to another working place; min then
        // holds the place actually reached.
        IActionTask moveToTask = AddMoveToTask(ref min, basePlace, targets);
		IActionTask workingTask = AddWorkingTask(targetActionController, basePlace);
		if (workingTask != null) {
			workingTask.SetBasePlace(basePlace);
			// n counts queued tasks, plus the current one, already at this place, so the new icon
			// stacks at shift * n.
			int n = 0;
			foreach (var o in _tasks) { CountIconsOnTarget(o, workingTask, ref n); }
			if (_currentTask != null) CountIconsOnTarget(_currentTask, workingTask, ref n);

			workingTask.ActivateIcon(Vector3.zero + shift * n);
			GameService.instance.soundManager.PlayClip(SoundTypes.AddToTaskQueue, false);
		} else if (moveToTask != null) {
			moveToTask.ActivateIcon(min);
			_StopIdle();
		}
	}

	/// <summary>
	/// Counts o when both share a non-zero base place, or when both are working tasks and one's
	/// parent controller stands at the other's base place; a zero base place never matches.
	/// </summary>
	private void CountIconsOnTarget(IActionTask o, IActionTask wTask, ref int n) {
		if (o.GetBasePlace() != Vector3.zero && o.GetBasePlace() == wTask.GetBasePlace()) {
			n++;
		} else {
			var wTaskO = o as TaskWorking;
			var wTaskW = wTask as TaskWorking;
			if (wTaskO != null && wTaskW != null) {
				if ((wTaskW.targetActionController.parentActionController != null
					&& wTaskO.GetBasePlace() != Vector3.zero
					&& wTaskW.targetActionController.parentActionController.transform.position == wTaskO.GetBasePlace())
					|| (wTaskO.targetActionController.parentActionController != null
						&& wTaskW.GetBasePlace() != Vector3.zero
						&& wTaskO.targetActionController.parentActionController.transform.position == wTaskW.GetBasePlace())) {
					n++;
				}
			}
		}
	}

	/// <summary>
	/// Check icons are kept first in, first out; DeactivateIconCheck frees the oldest and throws on
	/// an empty queue.
	/// </summary>
	public void ActivateIconCheck(Vector3 position) {
		GameObject icon_check = _recyclerChecks.nextFree;
		icon_check.transform.parent = GuiService.instance.guiManager.roof.transform;
		icon_check.transform.position = position;
		
		_iconCheckQueue.Enqueue(icon_check);
	}

	public void DeactivateIconCheck() {
		GameObject icon_check = _iconCheckQueue.Dequeue();
		_recyclerChecks.FreeObject(icon_check, GuiService.instance.guiManager.roof.transform);
	}

	/// <summary>
	/// The number is the queue length after enqueueing: with two icons queued, the new one shows 3,
	/// and an AddTask event carries that count.
	/// </summary>
	public void ActivateIconNumber(ActionTask task, Vector3 position, Transform parent=null) {
		GameObject icon_number = _recyclerNumbers.nextFree;
		TaskIcon icon = icon_number.GetComponent<TaskIcon>();
		icon.targetTask = task;
		_iconNumbersQueue.Enqueue(icon);

		// Without a parent the icon goes under the GUI roof; with one, its position is offset by
		// the parent's position and pulled 300 back on z.
		if(parent == null){
			icon_number.transform.parent = GuiService.instance.guiManager.roof.transform;
		}

		//align numbers if the work happens on the "sprinkles"
		if (parent!=null) 
			position += parent.position - new Vector3(0, 0, 300);

		icon_number.transform.localScale = Vector3.one;
		icon_number.active = true;
		icon_number.transform.position = position;
		_countWorking++;
		icon.number = _iconNumbersQueue.Count;

		var dispatcher = GameService.instance.gameProgress.eventDispatcher;
		var eventAdd = new GameEvent( GameEventTypes.AddTask, GameEventCategories.Task );
		eventAdd.count = icon.number;
		dispatcher.FireEvent( eventAdd );
	}

	/// <summary>
	/// Frees the front icon, lowers every remaining number by one so numbering stays 1..count, and
	/// slides icons stacked at the same place back by shift to close the gap.
	/// </summary>
	public void DeactivateIconNumber() {
		if (_iconNumbersQueue.Count == 0)
			return;
		// Read before Dequeue; it is the same icon Dequeue returns.
		TaskIcon deactivatedIcon = _iconNumbersQueue.ToArray()[0];
		GameObject icon_number = _iconNumbersQueue.Dequeue().gameObject;
		_recyclerNumbers.FreeObject(icon_number, GuiService.instance.guiManager.roof.transform);
		foreach (var t in _iconNumbersQueue) {
			if (t.targetTask.GetBasePlace() == deactivatedIcon.targetTask.GetBasePlace()) {
				t.transform.Translate(-shift);
			} else {
				var wTaskT = t.targetTask as TaskWorking;
				var wTaskD = deactivatedIcon.targetTask as TaskWorking;
				if (wTaskT != null && wTaskD != null) {
					if (wTaskT.GetBasePlace() != Vector3.zero) {
						if ((wTaskD.targetActionController.parentActionController != null
							&& wTaskD.targetActionController.parentActionController.transform.position == wTaskT.GetBasePlace())
							|| (wTaskT.targetActionController.parentActionController != null
								&& wTaskT.targetActionController.parentActionController.transform.position == wTaskD.GetBasePlace())) {
							t.transform.Translate(-shift);
						}
					}
				}
			}
			t.number--;
		}
		_countWorking--;
	}

	public void ProcessAction() {
		if (_currentTask != null) {
			_currentTask.Process();
		}
	}

	#region SharedData
	protected override void OnResolveSharedData(SharedData sharedData) {
		base.OnResolveSharedData(sharedData);
		// Publishes this controller through the shared data so other components can reach it.
		_sharedData.taskController = this;
	}
	#endregion

	#region MonoBehaviour

	protected override void _Awake() {
		base._Awake();
		_rotationController = GetComponent<RotationController>();

		PlayerService.instance.taskController = this;
		
		if (sharedData != null) {
			sharedData.taskController = this;
		}
	}

	/// <summary>
	/// Repeats the setup in ComponentStageInit; each run creates new queues and recyclers,
	/// replacing earlier ones.
	/// </summary>
	protected override void _Start() {
		base._Start();

		_lastPosition = cachedTransform.position;

		_pathFindingController = GetComponent<AreaWaypointController>();
		
		_iconCheckQueue = new Queue <GameObject> (3);
		_iconNumbersQueue = new Queue <TaskIcon> (3);
		_recyclerChecks = new ObjectRecycler(Resources.Load("Icon Check Prefab") as GameObject, 3);
		_recyclerNumbers = new ObjectRecycler(Resources.Load("task.icon.number.prefab") as GameObject, 3);

	}
	
	/// <summary>
	/// Three cases: the current task is updated; queued tasks with none current start through
	/// OnTaskCompleted; otherwise idling starts only when every hand is empty, and the _idle flag
	/// keeps it to one coroutine.
	/// </summary>
	protected virtual void _DoAllowedUpdate() {
		if (_currentTask != null) {
			_currentTask.Update(gameObject);
		} else if (_tasks.Count > 0) {
			OnTaskCompleted();
			return;
		} else if (_startIdle && !_idle) {

			foreach(var tool in PlayerService.instance.playerHands){
				if(tool!=null){
					return;
				}
			}

			_startIdle = false;
			_idle = true;
			StartCoroutine("_Idle");
		}
	}

	/// <summary>
	/// Waits waitForIdleSeconds, plays one of the five animations (Random.Range with ints excludes
	/// the upper bound), waits its length unless -1, then re-arms idling only if no task was queued
	/// meanwhile.
	/// </summary>
	private IEnumerator _Idle() {
		string[] idles = new string[] { "idle", "idle.hair", "idle.stretch", "idle.lookAtSun", "handMove"};

		yield return new WaitForSeconds(waitForIdleSeconds);
		
		_currentIdle = idles[UnityEngine.Random.Range(0, idles.Length)];

		float length = PlayAnimation( _currentIdle );
		
		if(length != -1f)
		{
			yield return new WaitForSeconds(length);
		}
		
		StopAnimation();
		_idle = false;
		if (_tasks.Count == 0) {
			_startIdle = true;
		}
	}

	/// <summary>
	/// Nothing runs until the component is initialised; while updates are disallowed the animation
	/// is paused.
	/// </summary>
	protected override void Update () {
		if (!_initedComponent) {
			return;
		}
		
		base.Update();
		if (isAllowedUpdate) {
			_DoAllowedUpdate();
		} else {
			PauseAnimation();
		}
	}

	#endregion

	#region IMementoSupport

	protected override void _OnLoadScene(MementoComponent mementoComponent) {
		base._OnLoadScene(mementoComponent);
		
		// Tasks come back in saved order, and each is resolved before use.
		_tasks = new Queue <ActionTask> (mementoComponent.GetFieldValue<ActionTask[]>(ARRAY_TASKS));
		foreach (var t in _tasks.ToArray()) {
			t.Resolve();
		}
		_currentTask = mementoComponent.GetFieldValue<ActionTask>(CURRENT_TASK);
		if (_currentTask != null) _currentTask.Resolve();
		_countWorking = mementoComponent.GetFieldValue<int>(INT32_COUNT_WORKING);
		
		// Check icons are recreated at their saved positions, so the recyclers must already exist.
		Vector3[] iconChecksPosition = _MementoComponentToVectors3(mementoComponent, ARRAY_ICON_CHECK_POSITION);
		foreach (var item in iconChecksPosition) {
			GameObject icon_check = _recyclerChecks.nextFree;
			icon_check.transform.position = item;
			_iconCheckQueue.Enqueue(icon_check);
		}
		
	}

	protected override void _OnSaveScene(MementoComponent mementoComponent) {
		base._OnSaveScene(mementoComponent);

		mementoComponent.AddField(ARRAY_TASKS, _tasks.ToArray());
		mementoComponent.AddField(CURRENT_TASK, _currentTask);
		mementoComponent.AddField(INT32_LAST_ACTIVATED_ICON, _lastActivatedIcon);
		mementoComponent.AddField(INT32_LAST_DEACTIVATED_ICON, _lastDeactivatedIcon);
		mementoComponent.AddField(INT32_COUNT_WORKING, _countWorking);

		// Vectors are stored as a count plus one float array per index.
		_Vectors3ToMementoComponent( mementoComponent, _GameObjectToVector3(_iconCheckQueue.ToArray()), ARRAY_ICON_CHECK_POSITION );
		
	}

	#endregion

	#region Support

	/// <summary>
	/// Pops the tracking queue for the finished task type. A finished move pauses the animation if
	/// moves remain, so walking continues, and stops it at the last one; a finished working task
	/// hides seeds and stops it. Then the next task starts, or idling is armed with the stand
	/// animation.
	/// </summary>
	private void OnTaskCompleted() {
		TaskTypes taskFinished = TaskTypes.None;

		if (_currentTask != null) {	
			_currentTask.DeactivateIcon();
			if (_currentTask.taskType == TaskTypes.Working ) {
				
				if (_tasksWorking.Count > 0)
					_tasksWorking.Dequeue();
				if (sharedData!=null && sharedData.animationSwitcher!=null) {
					sharedData.animationSwitcher.ShowSeeds( false );
				}

				StopAnimation();
			}else if (_currentTask.taskType == TaskTypes.MoveTo ) {
				if (_tasksMoveTo.Count > 0)
					_tasksMoveTo.Dequeue();

				if (_tasksMoveTo.Count == 0)
					StopAnimation();
				else
					PauseAnimation();
				
			}
			taskFinished = _currentTask.taskType;
		} else {
			StopAnimation();
		}

		_currentTask = NextTask();



		if(  _currentTask == null ) {
			_StartIdle();
			PlayAnimation( _StandAnimation());
		} else {
			_StopIdle();

			if( taskFinished == TaskTypes.Working || 
			    taskFinished == TaskTypes.MoveTo ) {

				// The stand animation plays only when the task type changes, e.g. a move followed
				// by a rotate.
				if( taskFinished != _currentTask.taskType  ) {

					PlayStandAnimation();
				}
			}
		}

	}

	public void PlayStandAnimation() {

		PlayAnimation(_StandAnimation());
	}
	
	/// <summary>
	/// Returns "stand.basket" if any held tool is a basket or hoe, otherwise "stand.can".
	/// </summary>
	string _StandAnimation() {
		var animation = "stand.can";

		foreach(var tool in PlayerService.instance.playerHands){

			if(tool!=null){
				
				if(tool.toolType == ToolTypes.Basket || tool.toolType == ToolTypes.Hoe){
					animation = "stand.basket";
					break;
				}
			}
		}


		return animation;
	}

	private void _StartIdle() {
		_startIdle = true;
		_idle = false;

	}

	/// <summary>
	/// Stopping the coroutine by name works because it is started by the same name string.
	/// </summary>
	private void _StopIdle() {
		_startIdle = false;
		if (_idle) {
			StopCoroutine("_Idle");
			StopAnimation();
		}
		_idle = false;
	}

	/// <summary>
	/// Builds the waypoint list in one of three ways: grid search, the waypoint controller, or a
	/// straight line to workingPlace. Each point gets a move task, and only the first is preceded
	/// by a rotate, so three points give four tasks. Returns the last move task, or null when the
	/// list is empty.
	/// </summary>
	protected IActionTask AddMoveToTask(ref Vector3 workingPlace, Vector3 basePlace, Vector3[] workingPlaces) {
		
		List<Vector3> targets = null;
		if (DEV_BFSPathFinding) {

			int srcX, srcY;
			// Conversion failures are only logged; the search still runs with whatever coordinates
			// came back.
			if (!GFieldController.Instance.WorldPositionToFieldPosition(_lastPosition, out srcX, out srcY))
				Debug.LogError("Can't translate position");
			var src = new Pair(srcY, srcX);
			
			int trgX, trgY;
			if (!GFieldController.Instance.WorldPositionToFieldPosition(workingPlace, out trgX, out trgY))
				Debug.LogError("Can't translate position");
			var trg = new Pair(trgY, trgX);

			// convert to field array
			var field = GFieldController.Instance.gField.rawGFieldController.rawGField;
			// The grid is transposed: arr[column, row] holds field[row, column].
			var arr = new int[field.columns, field.rows];
			for (int k = 0; k < field.columns; k ++)
			for (int q = 0; q < field.rows; q ++) {
				arr[k, q] = (int)field[q, k];
			}

			var trgArr = new List<Pair>();
			foreach (var place in workingPlaces) {
				int wpX, wpY;
				GFieldController.Instance.WorldPositionToFieldPosition(place + basePlace, out wpX, out wpY);
				trgArr.Add(new Pair(wpY, wpX));
			}
			int realTrg;
			// realTrg is the index into workingPlaces of the place the path reached.
			var path = FindPath.FindIt(arr, src, trgArr, cachedAllowedCells, out realTrg);

			// convert to WorldPositions
			targets = new List<Vector3>();
			for (int k =0; k < path.Count; k++)
				targets.Add(GFieldController.Instance.GetWorldPosition(path[k]));

			// offset each point to center of tile
			for (int k =0; k < targets.Count; k ++)
				targets[k] += new Vector3(
					GFieldController.Instance.gField.cellWidth / 2f, // x for offset
					GFieldController.Instance.gField.cellHeight / 2f, // y for offset
					0);

			// The last cell centre is replaced by the exact working place, which is also handed
			// back to the caller.
			if (targets.Count > 0) {
				targets[targets.Count -1] = basePlace + workingPlaces[realTrg];
				workingPlace = basePlace + workingPlaces[realTrg];
			}

		} else if (_pathFindingController != null) {

			var found = false;
			targets = _pathFindingController.FindPath(_lastPosition, workingPlace, out found);
			
			// If the chosen place is unreachable, the other offsets are tried in order and the
			// first reachable one is used.
			if (!found) {
				foreach (var item in workingPlaces) {
					if (!(item).Compare(workingPlace)) {
						targets = _pathFindingController.FindPath(_lastPosition, basePlace + item, out found);
						if (found) {
							workingPlace = basePlace + item;
							break;
						}
					}
				}
			}
		} else {
			targets = new List<Vector3>();
			targets.Add(workingPlace);
		}
		
		TaskMoveTo tMoveTo = null;
		TaskRotateTo tRotateTo = null;

		int i = 0;
		foreach (var item in targets) {
			tRotateTo = new TaskRotateTo(this, item);
			tMoveTo = new TaskMoveTo(this, item);

			tRotateTo.onActionCompleted += OnTaskCompleted;
			tMoveTo.onActionCompleted += OnTaskCompleted;
		
			if(i==0)
				_tasks.Enqueue(tRotateTo);
			
			_tasks.Enqueue(tMoveTo);
			_tasksMoveTo.Enqueue(tMoveTo);
			i ++;
		}
		
		if (tMoveTo != null) {
			_lastPosition = tMoveTo.target;
		}


		return tMoveTo;
	}

	protected IActionTask AddWorkingTask(ActionController targetActionController, Vector3 basePlace) {
		// Refused at the limit; background targets are accepted only while
		// installToolActionCounter is above zero.
		if (_countWorking >= maxWorkingTasks) {
			return null;
		}
		
		if (targetActionController.actionControllerType != ActionControllerTypes.Background ||
		 PlayerService.instance.installToolActionCounter>0) {
			var multiactionController = Service.ActionsService.instance.multiactionController;
			bool multiActionMode = false;

		    if (multiactionController != null)
		    {
		        multiActionMode = multiactionController.isMultiaction;
		    }

		    var tWorking = new TaskWorking(this, targetActionController, multiActionMode);
			var tRotateTo = new TaskRotateTo(this, targetActionController.cachedTransform.position);

			// Marking the target, and its parent, added and locked keeps a checked AddTasks from
			// queuing it twice.
			targetActionController.added = true;
			targetActionController.Locked = true;
			if (targetActionController.parentActionController!=null) {
				targetActionController.parentActionController.Locked = true;
			}

			tRotateTo.onActionCompleted += OnTaskCompleted;
			tWorking.onActionCompleted  += OnTaskCompleted;
		
			_tasks.Enqueue(tRotateTo);
			_tasks.Enqueue(tWorking);
			_tasksWorking.Enqueue(tWorking);
			
			// For a plant not in hoe state, the delete dialog is shown when the multiaction
			// controller reports working tasks with the hoe tool type.
			if (targetActionController.actionControllerType == ActionControllerTypes.Plant &&  multiactionController != null &&
			  multiactionController.CheckWorkingTasks(PlantActionController.useHoeExtAction.toolType) && !(targetActionController as PlantActionController).isUseHoeState) {
				PlantActionController.ShowDeletePlantDialog(targetActionController as PlantActionController);
			}

			return tWorking;
		}
		return null;
	}

	/// <summary>
	/// Frees every number and check icon, clears both queues and resets the icon counters and
	/// working count.
	/// </summary>
	protected void DeactivateAllIcons() {
		foreach (var icon in _iconNumbersQueue.ToArray()) {
			_recyclerNumbers.FreeObject(icon.gameObject, null);
		}
		
		foreach (var check in _iconCheckQueue.ToArray()) {
			_recyclerChecks.FreeObject(check, null);
		}
		
		_iconNumbersQueue.Clear();
		_iconCheckQueue.Clear();
		_lastDeactivatedIcon = _lastActivatedIcon = -1;
		_countWorking = 0;
	}

	private List <int> _InitCache(List <RawGField.GameCellType> cachingData) {

		var result = new List <int> (cachingData.Count);

		foreach (var item in cachingData) {
			result.Add((int)item);
		}

		return result;
	}

	/// <summary>
	/// Field layout: name_SIZE holds the count and name_0 .. name_(n-1) the float arrays, e.g.
	/// "_iconChecks_SIZE" = 2 with "_iconChecks_0" and "_iconChecks_1".
	/// </summary>
	private void _Vectors3ToMementoComponent (MementoComponent mementoComponent, Vector3[] vectors, string fieldName) {
		mementoComponent.AddField(fieldName + "_SIZE", vectors.Length);
		for (int k = 0; k < vectors.Length; k++) {
			mementoComponent.AddField(fieldName + "_" + k, vectors[k].ToArray());
		}
	}
	
	private Vector3[] _MementoComponentToVectors3(MementoComponent mementoComponent, string fieldName) {
		int l = mementoComponent.GetFieldValue<int>(fieldName + "_SIZE");
		var result = new Vector3[l];
		for (int k = 0; k < l; k++) {
			result[k] = result[k].ToVector3(mementoComponent.GetFieldValue<float[]>(fieldName + "_" + k));
		}
		return result;
	}

	private Vector3[] _GameObjectToVector3(GameObject[] gameObjects) {
		var result = new Vector3[gameObjects.Length];
		for (int k = 0; k < gameObjects.Length; k++) {
			result[k] = gameObjects[k].transform.position;
		}
		return result;
	}

	/// <summary>
	/// gameObjects must be at least as long as vectors.
	/// </summary>
	private void _Vector3ToGameObject(Vector3[] vectors, GameObject[] gameObjects) {
		for (int k = 0; k < vectors.Length; k++) {
			gameObjects[k].transform.position = vectors[k];
		}
	}

	#endregion

	#region IServiceStageInit

	protected override void _InitContext() {
		base._InitContext();

		ContextService.instance.AddStage(this);
	}

	/// <summary>
	/// Registers this controller with the player service at the service stage.
	/// </summary>
	public void ServiceStageInit () {
		PlayerService.instance.taskController = this;
	}

	public override void LinkStageInit () {
		base.LinkStageInit();

		_rotationController = GetComponent<RotationController>();

		_pathFindingController = GetComponent<AreaWaypointController>();	

		if (sharedData!=null) {
			sharedData.taskController = this;
		}
	}

	/// <summary>
	/// Runs the same setup as _Start; icon methods and _OnLoadScene need the queues and recyclers
	/// created here.
	/// </summary>
	public override void ComponentStageInit () {
		base.ComponentStageInit();

		_lastPosition = cachedTransform.position;
		
		_iconCheckQueue = new Queue <GameObject> (3);
		_iconNumbersQueue = new Queue <TaskIcon> (3);
		_recyclerChecks = new ObjectRecycler(Resources.Load("Icon Check Prefab") as GameObject, 3);
		_recyclerNumbers = new ObjectRecycler(Resources.Load("task.icon.number.prefab") as GameObject, 3);
	}

	#endregion


}
