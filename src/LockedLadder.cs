/*
 * Records and restores that a roof ladder was unlocked, driven by the position-saver event. On
 * save, it records this object's position under UnlockedLadder when the first locked area is
 * inactive. On load, if a record exists, it hides the locked areas and the ladder area, resets the
 * roof cells of the raw field and refreshes the field items.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class LockedLadder : BaseBehaviour
{
    public GameObject ladderArea;
    public List<GameObject> lockedAreas = new List<GameObject>();
    public bool loadPosition = true;
    public bool savePosition = true;

    protected void _LoadPosition()
    {
        if (!loadPosition)
            return;

        // This overload also takes the ladder's position, which is the value _SavePosition stores.
        InterLevelSaverDescriptor ilsd = GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(PositionSaverTypes.UnlockedLadder, cachedTransform.position, DecorTypes.None, 0);
        if (ilsd == null)
            return;
        foreach (GameObject go in lockedAreas)
        {
            go.SetActive(false);
        }
        ladderArea.SetActive(false);
        // The roof cells are reset and the field items updated only after the areas have been
        // turned off.
        GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField.Reset(RawGField.GameCellType.Roof);
		GFieldService.instance.gFieldController.UpdateGFieldItems();
    }

    protected void _SavePosition()
    {
        if (!savePosition)
            return;
        // The first locked area serves as the unlocked marker. The list must hold at least one
        // element, or the indexing fails.
        if (!lockedAreas[0].activeSelf)
        {
            GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, PositionSaverTypes.UnlockedLadder, false, "Unlocked Ladder");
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
