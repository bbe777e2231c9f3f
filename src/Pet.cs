/// <summary>
/// A creature that runs strategies one after another. The running strategy reports its end through
/// onStop, and the pet then starts the next one in _StartNextProgram.
/// </summary>
public abstract class Pet : BaseBehaviour
{
	/// <summary>
	/// Put before the clip names the pet's animation controller plays.
	/// </summary>
	public string animationPrefix = string.Empty;

	/// <summary>
	/// Set while a moving strategy runs.
	/// </summary>
	public bool moving;

	protected PetStrategy _currentPetStrategy;

	private bool _busy;
	private Movable _movable;
	private PetMovementController _movementController;

	/// <summary>
	/// True between Activate and Deactivate.
	/// </summary>
	public bool busy
	{
		get { return _busy; }
	}

	public Movable movable
	{
		get
		{
			if (_movable == null)
			{
				_movable = GetComponent<Movable>();
			}
			return _movable;
		}
	}

	public PetMovementController movementController
	{
		get
		{
			if (_movementController == null)
			{
				_movementController = GetComponentInChildren<PetMovementController>();
			}
			return _movementController;
		}
	}

	/// <summary>
	/// Each strategy calls this from its Init, so the running strategy, or the running step of a
	/// program, is current.
	/// </summary>
	public virtual void Init(PetStrategy strategy)
	{
		_currentPetStrategy = strategy;
	}

	/// <summary>
	/// A new activation starts again from the first strategy.
	/// </summary>
	public virtual void Activate()
	{
		_busy = true;
		_currentPetStrategy = null;
	}

	public virtual void Deactivate()
	{
		_busy = false;
	}

	public void AddHandlers(PetStrategy strategy)
	{
		strategy.onStop += StrategyStopHandler;
	}

	protected void RemoveHandlers(PetStrategy strategy)
	{
		strategy.onStop -= StrategyStopHandler;
	}

	protected abstract bool _StartNextProgram();

	/// <summary>
	/// The stopped strategy becomes current again, since the steps of a program made themselves
	/// current while it ran.
	/// </summary>
	private void StrategyStopHandler(Pet pet, PetStrategy strategy)
	{
		RemoveHandlers(strategy);
		_currentPetStrategy = strategy;
		if (_busy)
		{
			_StartNextProgram();
		}
	}
}
