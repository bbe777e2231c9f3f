/*
 * A pot variant whose type is forced to PotTree and whose position is saved and loaded through the
 * position-saver event. The handler is subscribed in _Awake and removed in _OnDestroy. A save call
 * stores the position under the tree type, with no rotation and a fixed prefab name. A load call
 * moves the tree to the stored position when one exists.
 */
using UnityEngine;

public class PotTree : Pot
{
    public bool loadPosition = true;

    public bool savePosition = true;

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

    private void _Handlers(bool addHandlers)
    {
        if (addHandlers)
        {
            Service.GameService.instance.gameProgress.eventDispatcher.onPositionSaver += PositionSaverHandler;
        }
        else
        {
            Service.GameService.instance.gameProgress.eventDispatcher.onPositionSaver -= PositionSaverHandler;
        }
    }

    protected void _LoadPosition()
    {
        if (!loadPosition)
        {
            return;
        }

        // The lookup uses 0 as the count, matching what _SavePosition stores.
        Service.InterLevelSaverDescriptor pp = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(Service.PositionSaverTypes.PotTree, Service.DecorTypes.None, 0);

        if (pp == null)
        {
            return;
        }

        cachedTransform.position = pp.position;
    }

    protected void _SavePosition()
    {
        if (!savePosition)
        {
            return;
        }

        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, Service.PositionSaverTypes.PotTree, false, "PotTree Prefab", Service.DecorTypes.None, 0);
    }

    protected override void _Awake()
    {
        base._Awake();
        _potType = PotTypes.PotTree;
        _Handlers(true);
    }

    protected override void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }

    /// <summary>
    /// Sets the type again after base init, so it ends as PotTree whatever the base sets.
    /// </summary>
    public override void ComponentStageInit()
    {
        base.ComponentStageInit();
        _potType = PotTypes.PotTree;
    }
}
