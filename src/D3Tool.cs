/*
 * Base for tools with a 2D and a 3D view. State handlers choose which view is visible by scaling
 * it to one or zero, and ViewUpgrade picks a sprite and texture for the current level. The game
 * progress dispatcher's position-saver events are routed to the virtual _LoadPosition and
 * _SavePosition, which subclasses override. The handlers are subscribed in _Awake and removed in
 * _OnDestroy.
 */
using UnityEngine;
using Service;

public class D3Tool : Tool
{
    public Transform _2d;
    public Transform _3d;
    public tk2dSprite _2dSprite;
    public MeshRenderer _3dRenderer;
    public string[] _2dLevels;
    public Texture[] _3dLevels;
    public bool loadPosition = true;
    public bool savePosition = true;


    /// <summary>
    /// Subclasses return their own capacity field; the base returns 0.
    /// </summary>
    public virtual int toolCapacity
    {
        get { return 0; }
    }
	override protected void InboxStateActivateHandler(AbstractState state)
	{
		base.InboxStateActivateHandler(state);
        Activate(_2d, Vector3.one);
        Activate(_3d, Vector3.zero);
	}
	override protected void InhandsStateActivateHandler(AbstractState state)
	{
		base.InhandsStateActivateHandler(state);
        Activate(_3d, Vector3.one);
        Activate(_2d, Vector3.zero);
	}
    /// <summary>
    /// Visibility is set by scale, not by deactivation. A missing transform is ignored.
    /// </summary>
    protected void Activate(Transform target, Vector3 scale)
    {
        if (target == null) return;
        target.localScale = scale;
    }
    public override void ViewUpgrade()
    {
        base.ViewUpgrade();
        // Level 0 keeps whatever sprite and texture the prefab already has.
        if (level == 0) return;
        // The level is mapped onto each array by ratio. Example: level 3 with five 2D sprites
        // gives 3/7*4 ≈ 1.71, which rounds to index 2; level 7 picks the last entry.
        float ratio = System.Convert.ToSingle(level) / 7;
        
        if (_2dLevels != null && _2dLevels.Length > 0)
        {
            _2dSprite.spriteId = _2dSprite.GetSpriteIdByName(_2dLevels[Mathf.RoundToInt(ratio * (_2dLevels.Length - 1))]);
        }

        if (_3dLevels != null && _3dLevels.Length > 0)
        {
            _3dRenderer.material.mainTexture = _3dLevels[Mathf.RoundToInt(ratio * (_3dLevels.Length - 1))];
        }
    }

    virtual protected void _LoadPosition() { }
    virtual protected void _SavePosition()
    {}

    /// <summary>
    /// The flags are checked here and again inside the overrides.
    /// </summary>
    private void PositionSaverHandler(bool save)
    {
        if (save && savePosition)
        {
            _SavePosition();
        }
        else if (!save && loadPosition)
        {
            _LoadPosition();
        }
    }
	/// <summary>
	/// The flag argument is ignored; the upgrade is always reapplied from upgradeDescriptor.
	/// </summary>
	private void PositionSaverHandlerUpgrade(bool save)
	{
		Upgrade(upgradeDescriptor);
	}
	

    private void _Handlers(bool addHandlers)
    {
        if (addHandlers)
        {
            GameService.instance.gameProgress.eventDispatcher.onPositionSaver += PositionSaverHandler;
            GameService.instance.gameProgress.eventDispatcher.onPositionSaverUpgrade += PositionSaverHandlerUpgrade;
        }
        else
        {
            GameService.instance.gameProgress.eventDispatcher.onPositionSaver -= PositionSaverHandler;
            GameService.instance.gameProgress.eventDispatcher.onPositionSaverUpgrade -= PositionSaverHandlerUpgrade;
        }
    }
    override protected void _Awake()
    {
        base._Awake();
        _Handlers(true);
    }

    /// <summary>
    /// Unsubscribing before the base cleanup stops the dispatcher from calling handlers on a
    /// destroyed object.
    /// </summary>
    override protected void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }
}
