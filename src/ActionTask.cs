/*
 * Base class for queued tasks that keeps done, aborted, processed and icon flags, and serializes
 * only those four flags. Completion goes through FireActionCompleted, which marks the task done,
 * runs Process once if it has not already run, and then calls the completion delegate. Init clears
 * the done flag so the task can run again.
 */
using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public abstract class ActionTask : IActionTask, ISerializable {

	const string BOOL_DONE = "_done";
	const string BOOL_ABORTED = "_aborted";
	const string BOOL_PROCESSED = "_processed";
	const string BOOL_ICON_ACTIVATED = "_iconActivated";

	private Vector3 basePlace;
	public int indexInQueue;
	
	public SoundTypes sound = SoundTypes.None;
	
	protected TaskTypes _taskType;
	protected bool _inited;
	protected bool _done;
	protected bool _aborted;
	protected bool _processed;
	protected bool _iconActivated;

	protected TaskController _taskController;


	public delegate void  ActionCompletedHandler ();
	
	private event ActionCompletedHandler _onActionCompleted;

	/// <summary>
	/// The event is exposed as a plain delegate, so assigning replaces any handler already
	/// attached, and assigning null removes them all.
	/// </summary>
	public ActionCompletedHandler onActionCompleted {
		get { return _onActionCompleted; }
		set { _onActionCompleted = value; }
	}

	public TaskController taskController {
		get { return _taskController; }
	}

	public TaskTypes taskType {
		get { return _taskType; }
	}

	public ActionTask(TaskController taskController, TaskTypes type) {
    	_taskType = type;
    	_taskController = taskController;
  	}

	public Vector3 GetBasePlace() {
		return basePlace;
	}

	public void SetBasePlace(Vector3 basePlace) {
		this.basePlace = basePlace;
	}

	public virtual void Resolve() {}

	public bool Done() {
    	return _done;
	}

	public virtual void Update(GameObject go) {}

	public virtual void Init() {
    	_done = false;
    	_inited = true;
  	}

	public virtual void Process() {
    	_processed = true;
  	}

  	public virtual bool Abort() {
    	// Returns the value of the assignment, so this base version always reports true.
    	return _aborted = true;
  	}

  	public virtual void ActivateIcon(Vector3 position) {
    	_iconActivated = true;
  	}

  	public virtual void DeactivateIcon() {
    	_iconActivated = false;
  	}

	/// <summary>
	/// These keys must match the ones the serialization constructor reads. Task type, controller,
	/// base place, queue index and sound are not written here.
	/// </summary>
	public virtual void GetObjectData (SerializationInfo info, StreamingContext context) {
		info.AddValue(BOOL_DONE, _done);
		info.AddValue(BOOL_ABORTED, _aborted);
		info.AddValue(BOOL_PROCESSED, _processed);
		info.AddValue(BOOL_ICON_ACTIVATED, _iconActivated);
	}

	public ActionTask(SerializationInfo info, StreamingContext context) {
		_done = info.GetBoolean(BOOL_DONE);
		_aborted = info.GetBoolean(BOOL_ABORTED);
		_processed = info.GetBoolean(BOOL_PROCESSED);
		_iconActivated = info.GetBoolean(BOOL_ICON_ACTIVATED);
	}

  	protected virtual void FireActionCompleted() {
    	// Set before Process runs, so a Process override already sees the task as done.
    	_done = true;

    	if (!_processed) {
      		Process();
    	}
    	if (_onActionCompleted != null) {
      		_onActionCompleted();
    	}
  	}
}
