/// <summary>
/// One behaviour of a pet. Init binds it to the pet and prepares it, Start runs it, and it ends
/// with Stop, which Complete also calls after marking it completed; onStop reports the end either
/// way. A strategy object is reused: Init after a stop begins a new run.
/// </summary>
public abstract class PetStrategy
{
	public delegate void StopHandler(Pet pet, PetStrategy strategy);

	protected Pet _pet;
	protected bool _started;
	protected bool _stopped;
	protected bool _completed;

	private string _animationPrefix;
	private bool _handlersAdded;

	private event StopHandler _onStop;

	public StopHandler onStop
	{
		get { return _onStop; }
		set { _onStop = value; }
	}

	public abstract PetStrategyTypes type { get; }

	public Pet pet
	{
		get { return _pet; }
	}

	public bool started
	{
		get { return _started; }
	}

	public bool stopped
	{
		get { return _stopped; }
	}

	public bool completed
	{
		get { return _completed; }
	}

	public string animationPrefix
	{
		get { return _animationPrefix; }
		set { _animationPrefix = value; }
	}

	/// <summary>
	/// Handlers are added before _Init and the pet hears of the strategy before it too, so _Init
	/// can use both. A failed _Init takes the handlers off again.
	/// </summary>
	public bool Init(Pet pet)
	{
		_pet = pet;
		if (_stopped)
		{
			_started = false;
		}
		_stopped = false;
		_completed = false;

		if (!_handlersAdded)
		{
			_handlersAdded = true;
			_AddHandlers();
		}
		_pet.Init(this);

		if (_Init())
		{
			return true;
		}
		_RemoveHandlersOnce();
		return false;
	}

	public void Start()
	{
		_started = true;
		_Start();
	}

	public void Update()
	{
		_Update();
	}

	public void Stop()
	{
		if (_stopped)
		{
			return;
		}
		_stopped = true;
		_Stop();
		_RemoveHandlersOnce();

		if (_onStop != null)
		{
			_onStop(_pet, this);
		}
	}

	public void Complete()
	{
		if (_completed || _stopped)
		{
			return;
		}
		_completed = true;
		_Complete();
		Stop();
	}

	public virtual void AdditionalAction()
	{
	}

	private void _RemoveHandlersOnce()
	{
		if (_handlersAdded)
		{
			_handlersAdded = false;
			_RemoveHandlers();
		}
	}

	#region virtual methods

	protected virtual bool _Init()
	{
		return true;
	}

	protected virtual void _Start()
	{
	}

	protected virtual void _Stop()
	{
	}

	protected virtual void _Update()
	{
	}

	protected virtual void _Complete()
	{
	}

	protected virtual void _AddHandlers()
	{
	}

	protected virtual void _RemoveHandlers()
	{
	}

	#endregion
}
