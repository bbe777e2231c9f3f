/*
 * Highlights a renderer with a glowing material while the mouse hovers over it, and only in
 * allowed game modes. Hover, drag and press events from a MouseDispatcher drive the isGlowing
 * property, which swaps the renderer between its original key material and a glowing variant
 * cached through MaterialService. Handlers are subscribed once, from Start or from the context
 * service's handlers stage, and are removed in OnDestroy.
 */
using UnityEngine;

public class GlowingController : MonoBehaviour, IHandlersStageInit {
	
	#region EDITOR_VARIABLES
	
	public MouseDispatcher		inputDispatcher;
	public Renderer				meshRenderer;
	public Service.GameModes[]	allowedGameModes = new Service.GameModes[1];
	#endregion
	
	private bool				_handlersWereAdded;
	private bool				_isGlowing;
	private bool				_isAllowedGameMode;
	/// <summary>
	/// Starts at None, so the first check made while the service is in any other mode evaluates the
	/// allowed list.
	/// </summary>
	private Service.GameModes	_lastMode = Service.GameModes.None;
	
	#region FIELDS
	
	private Material _keyMaterial;
	private Material _chachedGlowingMaterial;
	
	public bool isGlowing 
	{
		get 
		{
			return _isGlowing;
		}
		set 
		{
			// In a disallowed mode the setter does nothing at all, and _isGlowing is left
			// unchanged too.
			if (!isAllowedGameMode)
				return;
			
			if (!value) 
			{
				meshRenderer.material = _keyMaterial;
			} 
			else if (!meshRenderer.material.Equals(_chachedGlowingMaterial)) 
			{
				UpdateGlowingChache();
				meshRenderer.material = _chachedGlowingMaterial;
			}
			
			_isGlowing = value;
		}
	}	
	
	private bool		isAllowedGameMode
	{
		get 
		{
			// The allowed list is checked again only when the service mode differs from the last
			// one seen; otherwise the cached answer is returned.
			if (_lastMode != Service.GameService.instance.mode) 
			{
				_lastMode = Service.GameService.instance.mode;
				
				_isAllowedGameMode = BaseBehaviour.IsAllowedGameMode(allowedGameModes);
				// The setter ignores a disallowed mode, so the glow is taken off here.
				if (!_isAllowedGameMode && _isGlowing) 
				{
					meshRenderer.material = _keyMaterial;
					_isGlowing = false;
				} 
			}
			return _isAllowedGameMode;
		}
	}
	#endregion
	
	#region METHODS
	public void UpdateGlowingChache()
	{
		if (meshRenderer == null)
			return;
				
		// Returns when the current material equals the stored key; on the first call the key is
		// still null, so the call goes on.
		if (meshRenderer.material == _keyMaterial)
			return;
		
		if (_chachedGlowingMaterial != null)
			return;
		
		// The shared material becomes the key both for the MaterialService lookup and for
		// restoring the look when the glow ends.
		_keyMaterial			= meshRenderer.sharedMaterial;
		
		MaterialService ms		=	MaterialService.instance;
		if (!ms.TryToGetMaterial(MaterialTypes.Glowing, _keyMaterial, out _chachedGlowingMaterial)) {
			Material m			=  new Material(_keyMaterial);
			m.shader			=  Shader.Find("Custom/Tone Colorizer Transparent");
			m.SetColor("_Color", new Color(242F / 255F, 217F / 255F, 122F / 255F, 120F / 255F));
		
			// The new material is cached only if MaterialService accepts it; otherwise the cache
			// stays null and a later call tries again.
			if (ms.AddMaterial(MaterialTypes.Glowing, _keyMaterial, m)) {
				_chachedGlowingMaterial	=  m;
			} 
		}
	}
	#endregion
	
	#region DISPATCHER_HANDLERS
	
	public void	HoverHandler(bool isOver)
	{
		if (!isAllowedGameMode)
			return;
		
		isGlowing		=	isOver;		
	}
	
	public void	DragHandler(Vector2 delta)
	{
		if (!isAllowedGameMode)
			return;
		
		isGlowing		=	false;
	}
	
	/// <summary>
	/// Unlike the other handlers this skips the mode gate, but the isGlowing setter applies the
	/// gate anyway.
	/// </summary>
	public void	PressHandler(bool isDown, int mBtnIndex)
	{
		isGlowing		=	false;
	}
	#endregion
	
	#region HANDLE_HANDLERS
	
	private void _AddHandlers()
	{
		// The flag keeps subscription to a single time, so Start and HandlersStageInit can both
		// call this.
		if (inputDispatcher == null ||
			_handlersWereAdded ||
			meshRenderer == null)
			return;
		
		_handlersWereAdded = true;
		
		inputDispatcher.onHover 	+=	HoverHandler;
		inputDispatcher.onFastHover	+=	HoverHandler;
		inputDispatcher.onDrag 		+=	DragHandler;
		inputDispatcher.onPress 	+=	PressHandler;
	}
	
	private void _RemoveHandlers()
	{
		if (inputDispatcher == null ||
			!_handlersWereAdded ||
			meshRenderer == null)
			return;
		
		_handlersWereAdded = false;
		
		inputDispatcher.onHover 	-=	HoverHandler;
		inputDispatcher.onFastHover	-=	HoverHandler;
		inputDispatcher.onDrag		-=	DragHandler;
		inputDispatcher.onPress		-=	PressHandler;
	}
	#endregion
	
	#region MONOBEHAVIOUR
	
	private void Awake() 
	{
		if (inputDispatcher == null)
		{
			inputDispatcher	= GetComponent<MouseDispatcher>();
		}
		
		if (meshRenderer == null)
		{
			meshRenderer	= renderer;
		}
	}
	
	private void Start() 
	{
		UpdateGlowingChache();
		_AddHandlers();
	}
	
	private void OnDestroy() 
	{
		_RemoveHandlers();
	}
	#endregion
	
	#region IHANDLERSSTAGEINIT
	
	public void InitContext()
	{
		_InitContext();
	}
	
	private void _InitContext()
	{
		Service.ContextService.instance.AddStage(this);
	}
	
	public void HandlersStageInit()
	{
		_AddHandlers();
	}
	
	#endregion
}
