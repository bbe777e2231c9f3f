/*
 * One slot on a prize carpet that takes a game object and detaches its GFieldItem from normal
 * field positioning. It parents the item at the slot's origin and adds it to the carpet's
 * gFieldChildren. It starts a glow effect two frames later. Unset reverses these steps and moves
 * the item to the toolbox at its current world position. At start-up a slot can be filled from an
 * item assigned in the inspector or, with autoSetup, from a prefab built for itemLot.
 */
using UnityEngine;
using System.Collections;
using Service;


public partial class PrizeCarpetSlot : MonoBehaviour, IComponentStageInit {

    public Transform effectParent;
    public PrizeCarpet carpet;
    public GameObject _item;
    public bool autoSetup;
    public Lot itemLot;

    private SharedData _itemSharedData;
    private Effect _effect;
    private Transform _cachedTransform;
    private bool _free = true;

    public Transform cachedTransform {
        get {
            if (_cachedTransform == null)
                _cachedTransform = transform;
            return _cachedTransform;
        }
    }
    public bool isFree {
        get { return _free; }
        set { _free = value; }
    }
    public GameObject item {
        get { return _item; }
    }

    /// <summary>
    /// Expects sd with a gFieldItem and an assigned carpet. It returns false only when the slot is
    /// already taken.
    /// </summary>
    public bool Set(GameObject it, SharedData sd) {
        if (!isFree)
            return false;
        _item = it;
        _itemSharedData = sd;

        _itemSharedData.underLockedArea = false;

        _itemSharedData.gFieldItem.enabled = false;
        _itemSharedData.gFieldItem.cachedTransform.parent = null;

        _itemSharedData.gFieldItem.useWorldPos = false;
        if (_itemSharedData.gFieldItem.gFieldPositionController != null) {
            _itemSharedData.gFieldItem.gFieldPositionController.updatePosition = false;
        }
        carpet.gFieldItem.gFieldChildren.Add(_itemSharedData.gFieldItem);
        isFree = false;

        if (_itemSharedData.gFieldItem.gFieldPositionController != null) {
            _itemSharedData.gFieldItem.gFieldPositionController.enabled = false;
        }

        // The item's world position is recorded before it is reparented under the slot.
        _itemSharedData.gFieldItem.previousPosition = _itemSharedData.gFieldItem.cachedTransform.position;
        _itemSharedData.prizeCarpetSlot = this;


        _itemSharedData.gFieldItem.enabled = false;

        // Parenting to the slot and zeroing the local position puts the item exactly on the slot's
        // pivot.
        _item.transform.parent      = transform;
        _item.transform.localPosition = Vector3.zero;

        // The carpet's DeepGroupController, when present, is re-run after every placement.
        if (carpet.deepController != null) {
            carpet.deepController.Init();
        }
        // The glow is requested by the coroutine rather than here, so it appears two frames after
        // placement.
        StartCoroutine(_Effect());
        return true;
    }
    public bool Set(GameObject it) {
        // The null check comes before GetComponent because the two-argument overload uses the
        // SharedData without checking it.
        if (!isFree || it == null)
            return false;
        return Set(it, it.GetComponent<SharedData>());
    }

    public bool Unset() {
        if (isFree || item == null)
            return false;
        // _effect is cleared only when the effect manager reports that it released the effect.
        if (_effect != null && GameService.instance.effectManager.ReleaseEffect(_effect))
            _effect = null;

        if (_itemSharedData.gFieldItem.gFieldPositionController != null) {
            _itemSharedData.gFieldItem.gFieldPositionController.enabled = true;
            _itemSharedData.gFieldItem.gFieldPositionController.updatePosition = true;
        }
        _itemSharedData.gFieldItem.useWorldPos = true;
        // The GFieldItem's transform goes back under the item before the item leaves the carpet.
        _itemSharedData.gFieldItem.transform.parent = item.transform;
        carpet.gFieldItem.gFieldChildren.Remove(_itemSharedData.gFieldItem);
        isFree = true;
        // The world position is saved before reparenting to the toolbox and restored afterwards,
        // so the item stays where it appears on screen.
        Vector3 pos = item.transform.position;
        item.transform.parent = GuiService.instance.guiManager.toolBox.cachedTransform;
        item.transform.position = pos;
        _itemSharedData.prizeCarpetSlot = null;
        _item = null;
        _itemSharedData = null;
        return true;
    }

    /// <summary>
    /// Builds the item the slot shows for a lot: the lot's shop prefab, set up as the shop sets up
    /// a bought one.
    /// </summary>
    private GameObject _AutoSetupItem(Lot lot) {
        // Expects a buy descriptor for the lot and, when its autoSetup is set, a Seed component on
        // the loaded prefab.
        ProductBuyDescriptor pbd = ShopService.instance.priceManager.FindBuyDescriptor(lot);
        GameObject go = ResourcesService.instance.resourceManager.LoadFromResources(pbd.prefabName) as GameObject;
        if (pbd.autoSetup) {
            go.GetComponent<Seed>().AutoSetup(pbd);
        }
        ContextService.instance.InitFlow(go);
        return go;
    }

    #region ~MonoBehaviour methods
    private void Start() {
        if (!ContextService.dev)
            return;
        // In dev mode an inspector-assigned item wins over autoSetup; only one of the two paths
        // runs.
        if (_item != null) {
            Set(_item);
        } else if (autoSetup) {
            Set(_AutoSetupItem(itemLot));
        }
    }
    #endregion

    #region turn on glowing effect
    IEnumerator _Effect() {
        //wait for two frames for avaoiding some glithes
        yield return null;
        yield return null;
        // The glow is attached to effectParent. Its handle is kept in _effect so that Unset can
        // release it.
        if (GameService.instance.effectManager.GetEffect(EffectTypes.PrizeOnCarpet, effectParent, true, out _effect))
            _effect.Start();
    }
    #endregion

    #region ~Mono Begaviour Initializtion Methods
    public void InitContext() {
        _InitContext();
    }
    protected void _InitContext() {
        ContextService.instance.AddStage(this);
    }
    /// <summary>
    /// The staged path places only an inspector-assigned item; autoSetup is handled only in Start.
    /// </summary>
    public void ComponentStageInit() {
        if (_item != null) {
            Set(_item);
        }
    }
    #endregion
}
