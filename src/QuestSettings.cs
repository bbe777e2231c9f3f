/*
 * Holds one quest entry's serialized setup and its runtime lifecycle state: flags for added,
 * started, restarted, finished, completed once and broken, plus timestamps. Init binds the entry
 * to a quest customer uid and a settings position, and records the descriptor's index. When the
 * descriptor reference is null, the getter can reload it through the customer that the quest
 * manager finds. Reset returns the counter, most flags and the timestamps to zero, but leaves
 * restarted and onceCompleted as they are.
 */
using UnityEngine;

[System.Serializable]
public class QuestSettings
{
    public QuestDescriptor      questDescriptor;
    public bool                 appearFromPrevious;
    public BaseQuestCondition   condition;
	public float				appearTime;

	private float				_appearTimeCounter;
	private	bool				_added;
	private	bool				_started;
	private bool 				_restarted;
	private	bool				_onceCompleted;
	private	bool				_finished;
	private bool 				_breaked;

	private float				_addedTime;
	private float				_startedTime;
	private	float				_finishedTime;

	/// <summary>
	/// -1 means no index has been recorded yet; Init fills it from the descriptor.
	/// </summary>
	private int					_questDescriptorIndex = -1;
	private	int					_questCustomerUid = -1;
	private int					_settingsIndex = -1;

	private	QuestCustomer		_cachedQuestCustomer;

    
    public QuestSettings()
    {

    }

	public int 			questCustomerUid
	{
		get { return _questCustomerUid; }
		set { _questCustomerUid = value; }
	}

    public QuestDescriptor  questDescriptorProperty
    {
        get 
        {
            // When the reference is null but an index is known, the descriptor is read again from
            // the customer's questDescriptors list.
            if (questDescriptor == null && _questDescriptorIndex != -1)
            {
                questDescriptor = cachedQuestCustomer.questDescriptors[_questDescriptorIndex];
            }

            return questDescriptor; 
        }
    }

	public float 		appearTimeCounter
	{
		get { return _appearTimeCounter; }
		set { _appearTimeCounter = value; }
	}

	public bool			added
	{
		get { return _added; }
		set { _added = value; }
	}

	public bool 		started
	{
		get { return _started; }
		set { _started = value; }
	}

	public bool 		restarted
	{
		get { return _restarted; }
		set { _restarted = value; }
	}

	public bool 		finished
	{
		get { return _finished; }
		set { _finished = value; }
	}

	public bool 		onceCompleted
	{
		get { return _onceCompleted; }
		set { _onceCompleted = value; }
	}

	public bool 		breaked
	{
		get { return _breaked; }
		set { _breaked = value; }
	}

	public float 		addedTime
	{
		get { return _addedTime; }
		set { _addedTime = value; }
	}

	public float 		startedTime
	{
		get { return _startedTime; }
		set { _startedTime = value; }
	}

	public float 		finishedTime
	{
		get { return _finishedTime; }
		set { _finishedTime = value; }
	}

	private QuestCustomer cachedQuestCustomer
	{
		get
		{
			// The lookup is tried again on each access for as long as it returns null.
			if (_cachedQuestCustomer == null)
			{
				Service.GameService.instance.questManager.GetQuestCustomer(_questCustomerUid, out _cachedQuestCustomer);
			}

			return _cachedQuestCustomer;
		}
	}

	public void	Init(int qcUid, int index)
	{
		questCustomerUid = qcUid;
		_settingsIndex = index;

		// Only the first Init records the index, and at that point questDescriptor must not be
		// null.
		if (_questDescriptorIndex == -1)
            _questDescriptorIndex = questDescriptor.index;
	}

    public void Reset()
    {
    	// restarted and onceCompleted are not cleared here.
    	_appearTimeCounter	= 0;
		_added				= false;
		_started			= false;
		_finished 			= false;
		_breaked  			= false;

		_addedTime 			= 0;
		_startedTime		= 0;
		_finishedTime		= 0;
    }
}
