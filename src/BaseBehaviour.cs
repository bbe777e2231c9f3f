/*
 * Base component that finds an object's Locked, ZOrder and Savable components and its
 * AnimationController, runs per-frame work only in allowed game modes, and saves or loads its
 * flags through a memento. It can be wired in two ways. In dev mode, Awake and Start do the work.
 * Otherwise InitContext registers the object with ContextService as three stages: LinkStageInit
 * finds components, HandlersStageInit subscribes to save and load, and ComponentStageInit marks
 * the object ready. Subclasses override the underscore hooks instead of the Unity callbacks, and
 * animation calls do nothing until a controller is found.
 */
using UnityEngine;
using Service;


public class BaseBehaviour : MonoBehaviour, ILinkStageInit, IHandlersStageInit, IComponentStageInit, IAnimationController, IMementoComponentProvider
{
	/// <summary>
	/// These are the field keys that _OnSaveScene writes and _OnLoadScene reads back, so both must
	/// keep using the same strings.
	/// </summary>
	private const string BOOL_IS_ANIMATION_ALLOWED = "_isAnimationAllowed";
	private const string BOOL_IS_ALLOWED_GAME_MODE = "_isAllowedGameMode";
	private const string BOOL_IS_SAVABLE = "_isSavable";
	private const string ARRAY_GAME_MODES = "allowedGameModes";
	
	private bool _isAnimationAllowed;
	private bool _isAllowedGameMode;
	private Locked _lock;
	private ZOrder _zOrder;
	private bool _isSavable;
	public AnimationController _animationController;
	protected Transform _cachedTransform;
	
	public Savable _savable;
	public SharedData _sharedData;
	
	/// <summary>
	/// Starts true in dev mode so Update runs at once; otherwise Update stays idle until
	/// ComponentStageInit sets it.
	/// </summary>
	protected bool _initedComponent = ContextService.dev;
	public GameModes[] allowedGameModes = new GameModes[]{GameModes.Any};
	
	public Transform cachedTransform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = transform;
			}
			
			return _cachedTransform;
		}
	}
	
	public SharedData sharedData {
		get {
			return _sharedData;
		}
	}

	public virtual bool Locked {
		get {
			// Without a Locked component the object reads as unlocked and the setter has no
			// effect.
			return _lock != null && _lock.Lock;
		}
		set {
			if (_lock != null) {
				_lock.Lock = value;
			}
		}
	}
	
	public virtual bool wasPaused {
		get {
			// Reports false until an AnimationController has been found, so callers need no null
			// check.
			return _isAnimationAllowed ? _animationController.wasPaused : false;
		}
	}
	
	public float depth {
		get {
			if (_zOrder != null)
            {
				// Objects without a ZOrder component report a depth of 0.
				return _zOrder._depth;
            }
            else
            {
                return 0f;
            }
		}
	}
	
	public bool isAllowedUpdate {
		get {
			// Holds the result of the last _IsAllowedGameMode call, which Update refreshes every
			// frame once the component is ready.
			return _isAllowedGameMode;
		}
	}
	
	protected bool isAnimationAllowed {
		get {
			return _isAnimationAllowed;
		}
	}
	
	#region IAnimationController implementation
	public virtual bool HasAnimation (string name)
	{
		// Every animation wrapper forwards to the controller only when animation is allowed; the
		// overloads that return a float give -1 otherwise.
		return _isAnimationAllowed ? _animationController.HasAnimation (name) : false;
	}
    
	public virtual void PlayAnimation ()
	{
		if (_isAnimationAllowed) {
			_animationController.PlayAnimation ();
		}
	}
    
	public virtual float PlayAnimation (string name, string previousName, bool loop, float speed, float duration, int repeat = 1, bool forcePlay = false)
	{
		return _isAnimationAllowed ? _animationController.PlayAnimation (name, previousName, loop, speed, duration, repeat, forcePlay) : -1f;
	}
    
	public virtual float PlayAnimation (string name, string previousName, bool loop, float duration, int repeat)
	{
		return _isAnimationAllowed ? _animationController.PlayAnimation (name, previousName, loop, duration, repeat) : -1f;
	}
    
	public virtual float PlayAnimation (string name, bool loop = false, float speed = 1)
	{
		return _isAnimationAllowed ? _animationController.PlayAnimation (name, loop, speed) : -1f;
	}
    
	public virtual void PlayAnimation (int angle, bool loop, float speed = 1)
	{
		if (_isAnimationAllowed) {
			_animationController.PlayAnimation (angle, loop, speed);
		}
	}
	
	public virtual void StopAnimation ()
	{
		if (_isAnimationAllowed) {
			_animationController.StopAnimation ();
		}
	}
    
	public virtual void PauseAnimation ()
	{
		if (_isAnimationAllowed) {
			_animationController.PauseAnimation ();
		}
	}

	public virtual void UnpauseAnimation ()
	{
		if (_isAnimationAllowed) {
			_animationController.UnpauseAnimation ();
		}
	}
	#endregion

	#region Save & Load

	public void OnLoadScene (Memento loadedMemento)
	{
		if (_isSavable) {
			// The key is the object name plus the concrete type, for example "Crate - Dragable",
			// so each savable object needs its own name and type pair for its entry to be found.
			MementoComponent mementoComponent = loadedMemento.GetMementoComponent (gameObject.name + " - " + GetType().Name);
			_OnLoadScene (mementoComponent);
		}
	}

	public void OnSaveScene (Memento safeMemento)
	{
		if (_isSavable) {
			// Subclass data is written into a new component through _OnSaveScene, which is then
			// stored under the same key that loading uses.
			MementoComponent mementoComponent = new MementoComponent ();
			_OnSaveScene(mementoComponent);
			safeMemento.AddMementoComponent (gameObject.name + " - " + GetType().Name, mementoComponent);
		}
	}

	/// <summary>
	/// Overrides should call base and read the same keys that their _OnSaveScene writes; the loaded
	/// mode array replaces the one set in the inspector.
	/// </summary>
	protected virtual void _OnLoadScene (MementoComponent mementoComponent)
	{
		_isAnimationAllowed = mementoComponent.GetFieldValue<bool>(BOOL_IS_ANIMATION_ALLOWED);
		_isAllowedGameMode = mementoComponent.GetFieldValue<bool>(BOOL_IS_ALLOWED_GAME_MODE);
		_isSavable = mementoComponent.GetFieldValue<bool>(BOOL_IS_SAVABLE);
		allowedGameModes = mementoComponent.GetFieldValue<GameModes[]>(ARRAY_GAME_MODES);
	}
	
	protected virtual void _OnSaveScene (MementoComponent mementoComponent)
	{
		mementoComponent.AddField (BOOL_IS_ANIMATION_ALLOWED, _isAnimationAllowed);
		mementoComponent.AddField (BOOL_IS_ALLOWED_GAME_MODE, _isAllowedGameMode);
		mementoComponent.AddField (BOOL_IS_SAVABLE, _isSavable);
		mementoComponent.AddField (ARRAY_GAME_MODES, allowedGameModes);
	}
	
	#endregion
	
	#region Some useful methods
	
	public static bool IsAllowedGameMode (GameModes[] allowedModes)
	{
		// Returns true on the first entry that equals the current mode or is Any: {Any} passes in
		// every mode and an empty array passes in none.
		GameModes currentMode = GameService.instance.mode;
		
		foreach (GameModes mode in allowedModes) {
			if (currentMode == mode || mode == GameModes.Any) {
				return true;
			}
		}
		
		return false;
	}
	
	protected bool _IsAllowedGameMode ()
	{
		_isAllowedGameMode = IsAllowedGameMode (allowedGameModes);
		return _isAllowedGameMode;
	}
	
	#endregion
	
	#region Virtual methods
	
	protected virtual void OnResolveSharedData(SharedData sharedData)
	{
		_sharedData = sharedData;
	}

	protected virtual void _Awake ()
	{	
	}

	protected virtual void _Start ()
	{
        if (_animationController == null)
        {
            // A controller set in the inspector takes priority; otherwise the first one on this
            // object or its children is used.
            _animationController = gameObject.GetComponentInChildren<AnimationController>();
        }

		if (_animationController != null) {
			_isAnimationAllowed = true;
		}
	}
    
	protected virtual void _Update ()
	{
	}
    
	protected virtual void _OnDestroy ()
	{
	}
	#endregion
	
	#region MonoBehaviour lifecycle
	
	protected virtual void Awake ()
	{
		// Outside dev mode all wiring goes through the context stages, so this callback returns
		// without doing anything.
		if (!ContextService.dev) {
			return;
		}
		
		_lock = gameObject.GetComponent<Locked> ();
		_zOrder = gameObject.GetComponent<ZOrder> ();
		
		// _savable is fetched here only when _isSavable is already true; otherwise a Savable set
		// in the inspector is what turns saving on.
		if (_isSavable) {
			_savable = gameObject.GetComponent<Savable> ();
		}
		if (_savable != null) {
			_isSavable = true;
		}
		
		_Awake ();
	}
	
	protected virtual void Start ()
	{
		if (!ContextService.dev) {
			return;
		}
		// The mode is checked before _Start, so subclasses can already read isAllowedUpdate there.
		_IsAllowedGameMode ();
		if (_isSavable) {
			_savable.onLoadScene += OnLoadScene;
			_savable.onSaveScene += OnSaveScene;
		}
		
		_Start ();
	}
	
	protected virtual void Update ()
	{
		// The mode is checked again every frame, so a change of game mode takes effect on the next
		// Update.
		if (!_initedComponent) {
			return;
		}
		_IsAllowedGameMode ();
		
		if (isAllowedUpdate) {
			_Update ();
		}
	}
	
	protected virtual void OnDestroy ()
	{
		// Unsubscribes under the same flag that ComponentStageInit sets whenever HandlersStageInit
		// found a Savable to subscribe to.
		if (_isSavable) {
			_savable.onLoadScene -= OnLoadScene;
			_savable.onSaveScene -= OnSaveScene;
		}
		_OnDestroy ();
	}
	#endregion
	
	#region context management
	public void InitContext ()
	{
		_InitContext ();
	}

	public virtual void LinkStageInit ()
	{
		// Fetches these again every time, which replaces references set in the inspector, with
		// null where no component exists.
		_lock = gameObject.GetComponent<Locked> ();
		_zOrder = gameObject.GetComponent<ZOrder> ();
		_savable = gameObject.GetComponent<Savable> ();
		_animationController = gameObject.GetComponentInChildren<AnimationController>();
	}
	
	public virtual void HandlersStageInit ()
	{
		// Relies on LinkStageInit having already set _savable; otherwise nothing is subscribed.
		if (_savable != null) {
			_savable.onLoadScene += OnLoadScene;
			_savable.onSaveScene += OnSaveScene;
		}
	}

	public virtual void ComponentStageInit ()
	{
		// Sets the flags that Update, the animation wrappers and saving check; outside dev mode
		// the object does nothing until this runs.
		_initedComponent = true;

		if (_animationController != null) {
			_isAnimationAllowed = true;
		}
		if (_savable != null) {
			_isSavable = true;
		}
	}

	protected virtual void _InitContext ()
	{
		// Registers this object once for each stage interface it implements.
		ContextService.instance.AddStage ((ILinkStageInit)this);
		ContextService.instance.AddStage ((IHandlersStageInit)this);
		ContextService.instance.AddStage ((IComponentStageInit)this);
	}
	
	#endregion

}
