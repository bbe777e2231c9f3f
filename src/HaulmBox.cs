/*
 * Haulm box that persists only its position. On the position-saver event it either writes its own
 * transform position under the HaulmBox type or, on load, moves back to a saved one. It has no
 * upgrade or fill state, and it subscribes to the event in _Awake and unsubscribes in _OnDestroy.
 */
using UnityEngine;
using Service;

public class HaulmBox : BaseBehaviour 
{
    public bool loadPosition = true;
    public bool savePosition = true;

    protected void _LoadPosition()
    {
        if (!loadPosition)
            return;

        // The lookup is by type alone; when nothing is saved, the box stays where the scene placed
        // it.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.HaulmBox, DecorTypes.None, 0);
        if (ilsd == null)
            return;

        cachedTransform.position = ilsd.position;
    }

    protected void _SavePosition()
    {
        if (!savePosition)
            return;

        // The box saves its own transform, whereas the D3Tool tools save their field item's
        // position.
        GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, PositionSaverTypes.HaulmBox, false, "Haulm Box Prefab");
    }

	private void PositionSaverHandler(bool save)
	{
        if (save && savePosition)
        {
            _SavePosition();
        }
        else if(!save && loadPosition)
        {
            _LoadPosition();
        }
    }

    
    private void _Handlers(bool addHandlers)
    {
        if (addHandlers)
        {
            GameService.instance.gameProgress.eventDispatcher.onPositionSaver += PositionSaverHandler;
        }
        else
        {
            GameService.instance.gameProgress.eventDispatcher.onPositionSaver -= PositionSaverHandler;
        }
    }
	override protected void _Awake()
	{
		base._Awake();
        _Handlers(true);
	}

    /// <summary>
    /// Removing the handler keeps the dispatcher from calling into a destroyed box.
    /// </summary>
    override protected void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }


}
