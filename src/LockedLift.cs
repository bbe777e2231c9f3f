/*
 * Records and restores that a lift was unlocked. On save, it records an UnlockedLift entry when
 * the ladder area is inactive. On load, if such an entry exists, it turns the lift on and the
 * ladder area off, resets the roof cells of the raw field and refreshes the field items. Both
 * paths run from the position-saver event, which is subscribed in _Awake and removed in
 * _OnDestroy.
 */
using UnityEngine;
using Service;

public class LockedLift : BaseBehaviour
{
    public GameObject ladderArea;
    public GameObject lift;
    public bool loadPosition = true;
    public bool savePosition = true;

    protected void _LoadPosition()
    {
        if (!loadPosition)
            return;

        // Unlike the ladder, the lookup is by type alone, not by position.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.UnlockedLift, DecorTypes.None, 0);
        if (ilsd == null)
            return;
        lift.SetActive(true);
        ladderArea.SetActive(false);
        GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField.Reset(RawGField.GameCellType.Roof);
        GFieldService.instance.gFieldController.UpdateGFieldItems();
    }

    protected void _SavePosition()
    {
        if (!savePosition)
            return;
        // An inactive ladder area marks the lift as unlocked; while the area is active, nothing is
        // saved.
        if (!ladderArea.activeSelf)
        {
            GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, PositionSaverTypes.UnlockedLift, false, "Unlocked Lift");
        }
    }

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

    override protected void _OnDestroy()
    {
        _Handlers(false);
        base._OnDestroy();
    }
}
