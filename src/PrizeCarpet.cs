/*
 * Holds an array of PrizeCarpetSlot and places game objects into them. An item goes either into
 * the first slot that accepts it or into the free slot nearest to it in the XY plane. The carpet
 * registers itself as GameService's prizeCarpet both at Awake and in its service init stage.
 * freeSlotsCount walks the slots on every read, so it always reflects their current state.
 */
using UnityEngine;
using Service;

public class PrizeCarpet : BaseBehaviour, IServiceStageInit {
    public PrizeCarpetSlot[] slots;

    public GFieldItem gFieldItem;
    public DeepGroupController deepController;
    public int freeSlotsCount {
        get {
            if (slots == null || slots.Length == 0)
                return 0;

            int count = 0;
            foreach (PrizeCarpetSlot slot in slots) {
                if (slot.isFree)
                    count++;
            }
            return count;
        }
    }

    public bool AddItem(GameObject item) {
        if (slots == null || slots.Length < 1)
            return false;
        // Slots are tried in array order; Set refuses occupied slots, so the first free one takes
        // the item.
        foreach (PrizeCarpetSlot slot in slots) {
            if (slot.Set(item))
                return true;
        }
        return false;
    }

    public bool SetToNearest(GameObject item) {
        if (slots == null || slots.Length < 1)
            return false;
        // Vector2.Distance ignores z, and a free slot 10000 units or more away is never chosen.
        float minDist = 10000;
        PrizeCarpetSlot nearestSlot = null;
        foreach (var slot in slots) {
            if (slot == nearestSlot)
                continue;
            float dist = Vector2.Distance(slot.cachedTransform.position, item.transform.position);
            if (dist < minDist && slot.isFree) {
                minDist = dist;
                nearestSlot = slot;
            }
        }
        // When no free slot fell within range, nothing is placed and the call returns false.
        if (nearestSlot != null && nearestSlot.Set(item))
            return true;

        return false;
    }

    public void ShowInfoTips() {
        sharedData.tipsController.HoverHandler(true);
    }

    #region ~MonoBehaviour
    protected override void _Awake() {
        if (deepController == null)
            deepController = GetComponent<DeepGroupController>();
        GameService.instance.prizeCarpet = this;
    }
    #endregion

    #region BaseBehavior
    protected override void _InitContext() {
        base._InitContext();
        ContextService.instance.AddStage(this as IServiceStageInit);
    }
    #endregion

    #region ~Base Stage Init
    public void ServiceStageInit() {
        GameService.instance.prizeCarpet = this;
    }
    #endregion
}
