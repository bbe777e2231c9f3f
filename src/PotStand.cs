/*
 * A stand that holds several pots in fixed slots, with a normal or broken state and a rotated or
 * unrotated layout. Pots are placed through AddPot (first free slot) or SetToNearest (closest free
 * slot); both are refused while the stand is broken. Changing rotate swaps the collider's width
 * and height and switches the state animations. It also moves the slots and slider from the
 * matching descriptor and resets each held pot's working places. Position and rotation are saved
 * and loaded through the position-saver event, subscribed in _Awake and removed in _OnDestroy; a
 * loaded rotation is applied after a 0.2 second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PotStand : StateController
{
    public bool withPots = false;

    public PotStandRotateDescriptor rotatedState;

    public PotStandRotateDescriptor baseState;

    public PotPosition[] potPositions;

    public tk2dAnimatedSprite sprite;

    public GFieldItem gFieldItem;

    public BoxCollider boxCollider;

    public DeepGroupController deepController;

    /// <summary>
    /// Serialized current orientation. The rotate setter calls _Rotate before overwriting it, so it
    /// still holds the old value during _Rotate.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected bool _rotate;

    public PotStandActionController potStandActionController;

    public SliderTimeController sliderTimeController;

    public AbstractState normalState;

    public AbstractState brokenState;

    /// <summary>
    /// Set by StateActivateHandler whenever a state becomes active.
    /// </summary>
    private bool _broken;

    public string prefabName = string.Empty;

    public bool loadPosition = true;

    public bool savePosition = true;

    /// <summary>
    /// Holds the rotation read by _LoadPosition; _useLoadRotation tells _Start to apply it once.
    /// </summary>
    private bool _loadRotation = false;

    private bool _useLoadRotation = false;

    /// <summary>
    /// Applies the layout only on an actual change, then stores the value; setting the same value
    /// again does nothing visible.
    /// </summary>
    public bool rotate
    {
        get
        {
            return _rotate;
        }

        set
        {
            if (_rotate != value)
            {
                _Rotate(value);
            }

            _rotate = value;
        }
    }

    public bool broken
    {
        get
        {
            return _broken;
        }

        set
        {
            _broken = value;
        }
    }

    /// <summary>
    /// Tries the slots in array order. SetPot returns false for an occupied slot, so the pot lands
    /// in the first free one. Returns false when the stand is broken, has no slots, or every slot
    /// is full.
    /// </summary>
    public bool AddPot(Pot pot)
    {
        if (broken)
        {
            return false;
        }

        if (potPositions == null || potPositions.Length < 1)
        {
            return false;
        }

        foreach (PotPosition potPos in potPositions)
        {
            if (potPos.SetPot(pot))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Picks the free slot nearest in 2D (z ignored) to the pot's field item. Example: free slots
    /// at distances 40 and 25 give the one at 25.
    /// </summary>
    public bool SetToNearest(Pot pot)
    {
        if (broken)
        {
            return false;
        }

        if (potPositions == null || potPositions.Length < 1)
        {
            return false;
        }

        // Only slots closer than 10000 units can be chosen.
        float distance = 10000f;
        PotPosition foundPotPos = null;

        foreach (PotPosition potPos in potPositions)
        {
            if (potPos != foundPotPos)
            {
                float newDistance = Vector2.Distance(potPos.cachedTransform.position, pot.gFieldPositionController.gFieldItem.cachedTransform.position);

                if (newDistance < distance && potPos.isFree)
                {
                    distance = newDistance;
                    foundPotPos = potPos;
                }
            }
        }

        // With no free slot, foundPotPos stays null and the method returns false.
        if (foundPotPos != null && foundPotPos.SetPot(pot))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// When showing, free slots are shown and occupied ones are hidden; when hiding, every slot is
    /// hidden. A broken stand leaves the markers as they are.
    /// </summary>
    public void ShowFreePlaces(bool show)
    {
        if (broken)
        {
            return;
        }

        foreach (PotPosition potPos in potPositions)
        {
            if (potPos != null)
            {
                if (!show || potPos.isFree)
                {
                    potPos.ShowPlace(show);
                }
                else
                {
                    potPos.ShowPlace(false);
                }
            }
        }
    }

    /// <summary>
    /// Re-enables the collider of every held pot.
    /// </summary>
    public void EnablePots()
    {
        if (potPositions == null)
        {
            return;
        }

        foreach (PotPosition potPos in potPositions)
        {
            if (!potPos.isFree && potPos.pot != null)
            {
                potPos.pot.collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// The rotate setter calls this before _rotate changes, so r != _rotate marks a real turn and
    /// the collider swap runs once. Example: size (100, 40) becomes (40, 100). _Start passes the
    /// current value, so the swap is skipped there.
    /// </summary>
    private void _Rotate(bool r, bool ignoreBoxCollider = false)
    {
        if (r != _rotate && !ignoreBoxCollider)
        {
            Vector3 v = boxCollider.size;
            float x = v.x;
            v.x = v.y;
            v.y = x;
            boxCollider.size = v;
        }

        gFieldItem.rotate = r;

        if (!r)
        {
            _UpdateRotateState(baseState);
        }
        else
        {
            _UpdateRotateState(rotatedState);
        }

        UpdateWorkingPlaces(r);
    }

    /// <summary>
    /// Both states take the descriptor's animation names, so later state switches use the current
    /// orientation. The sprite plays whichever name matches broken right now.
    /// </summary>
    private void _UpdateRotateState(PotStandRotateDescriptor descriptor)
    {
        normalState.animationName = descriptor.normalAnimation;
        brokenState.animationName = descriptor.brokenAnimation;

        if (!broken)
        {
            sprite.Play(descriptor.normalAnimation);
        }
        else
        {
            sprite.Play(descriptor.brokenAnimation);
        }

        // Copies slot positions up to the shorter of the two arrays; extra entries on either side
        // are left alone.
        for (int i = 0, l = descriptor.potPositions.Length; i < l; i++)
        {
            if (i < potPositions.Length)
            {
                potPositions[i].cachedTransform.localPosition = descriptor.potPositions[i];
            }
        }

        sliderTimeController.gameObject.transform.localPosition = descriptor.sliderPosition;
        sliderTimeController.slider.mSize = descriptor.sliderSize;
        sliderTimeController.goBackground.transform.localScale = descriptor.sliderSize;
    }

    /// <summary>
    /// Gives each held pot a fixed four-point set of working places for each orientation; empty
    /// slots are skipped.
    /// </summary>
    private void UpdateWorkingPlaces(bool r)
    {
        foreach (PotPosition potPos in potPositions)
        {
            if (potPos.pot == null)
            {
                continue;
            }

            if (!r)
            {
                potPos.pot.potActionController.workingPlaces = new Vector3[]
                {
                    new Vector3(-30f, 35f, 0f),
                    new Vector3(30f, 35f, 0f),
                    new Vector3(29f, -67f, 0f),
                    new Vector3(-29f, -67f, 0f)
                };
            }
            else
            {
                potPos.pot.potActionController.workingPlaces = new Vector3[]
                {
                    new Vector3(-45f, 25f, 0f),
                    new Vector3(45f, 25f, 0f),
                    new Vector3(45f, -45f, 0f),
                    new Vector3(-45f, -45f, 0f)
                };
            }
        }
    }

    /// <summary>
    /// Looks up the saved entry by stand type and slot count, moves the stand there and remembers
    /// the rotation. The coroutine applies that rotation after a delay, and _Start also applies it
    /// if _Start runs afterwards.
    /// </summary>
    private void _LoadPosition()
    {
        Service.InterLevelSaverDescriptor pp = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Get(Service.PositionSaverTypes.PotStand, Service.DecorTypes.None, potPositions.Length);

        if (pp == null)
        {
            return;
        }

        cachedTransform.position = pp.position;
        _loadRotation = pp.rotate;
        _useLoadRotation = true;
        StartCoroutine(RotateCoroutine(_loadRotation));
    }

    public void RotateAfterLoad(bool newRotate)
    {
        StartCoroutine(RotateCoroutine(newRotate));
    }

    /// <summary>
    /// Waits 0.2 seconds, then sets rotate, which acts only if the value differs.
    /// </summary>
    private IEnumerator RotateCoroutine(bool newRotate)
    {
        yield return new WaitForSeconds(0.2f);
        rotate = newRotate;
    }

    /// <summary>
    /// Saves only while the stand's MouseFollowingController is disabled. It records position,
    /// rotation, prefab name and slot count.
    /// </summary>
    private void _SavePosition()
    {
        MouseFollowingController mc = GetComponent<MouseFollowingController>();

        if (!mc.enabled)
        {
            Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.progressData.positionSaver.Add(cachedTransform.position, Service.PositionSaverTypes.PotStand, _rotate, prefabName, Service.DecorTypes.None, potPositions.Length);
        }
    }

    /// <summary>
    /// A save call writes when savePosition is set; a load call reads when loadPosition is set.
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

    /// <summary>
    /// broken follows whether the active state is brokenState, and the action controller is enabled
    /// only while the stand is broken.
    /// </summary>
    protected override void StateActivateHandler(AbstractState state)
    {
        broken = state == brokenState;
        potStandActionController.enabled = broken;
    }

    /// <summary>
    /// Falls back to a DeepGroupController on the same object, then subscribes to the
    /// position-saver event.
    /// </summary>
    protected override void _Awake()
    {
        base._Awake();

        if (deepController == null)
        {
            deepController = GetComponent<DeepGroupController>();
        }

        _Handlers(true);
    }

    /// <summary>
    /// Applies any loaded rotation, then forces the layout for the current rotation. This makes the
    /// animations, slots and slider match even when rotate never changed.
    /// </summary>
    protected override void _Start()
    {
        base._Start();

        if (_useLoadRotation)
        {
            _useLoadRotation = false;
            rotate = _loadRotation;
        }

        _Rotate(_rotate, false);

        if (Service.GameService.instance.statisticManager != null)
        {
            Service.GameService.instance.statisticManager.RegisterPotStand(this);
        }
    }

    /// <summary>
    /// Unsubscribes before base teardown, so the dispatcher keeps no handler for a destroyed stand.
    /// </summary>
    protected override void _OnDestroy()
    {
        _Handlers(false);

        if (Service.GameService.instance.statisticManager != null)
        {
            Service.GameService.instance.statisticManager.UnregisterPotStand(this);
        }

        base._OnDestroy();
    }
}
