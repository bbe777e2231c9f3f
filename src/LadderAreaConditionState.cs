/*
 * When the state activates, it turns on every lockAreasOnActivate object and turns off every
 * unlockAreasOnActivate object, skipping null entries. It then resets the field's roof cells and
 * refreshes the field items. The handler is subscribed in both _Start and HandlersStageInit.
 */
using UnityEngine;
using Service;

public class LadderAreaConditionState : ConditionState {
    public GameObject[] lockAreasOnActivate;
    public GameObject[] unlockAreasOnActivate;

    private void ActivateStateHandler(AbstractState state) {
        foreach (GameObject go in lockAreasOnActivate) {
            if (go != null) {
                go.SetActiveRecursively(true);
            }
        }
        foreach (GameObject go in unlockAreasOnActivate) {
            if (go != null) {
                go.SetActiveRecursively(false);
            }
        }

        GFieldService.instance.gFieldController.gField.rawGFieldController.rawGField.Reset(RawGField.GameCellType.Roof);
        GFieldService.instance.gFieldController.UpdateGFieldItems();
    }

    protected override void _Start() {
        base._Start();
        onStateActivate += ActivateStateHandler;
    }

    public override void HandlersStageInit() {
        base.HandlersStageInit();
        onStateActivate += ActivateStateHandler;
    }
}
