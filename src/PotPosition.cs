/*
 * One slot on a pot stand that can hold a single pot. SetPot reparents the pot under the slot and
 * its field item under the stand. It also turns off the pot's own position updating and records
 * the link in both directions. UnsetPot reverses this and moves the pot under the GUI roof while
 * keeping its world position. The slot fills itself from a child pot in Start (dev mode only) or
 * in ComponentStageInit; InitContext registers it as a stage with the context service.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotPosition : MonoBehaviour, IComponentStageInit
{
    public PotStand stand;

    public Pot _pot;

    public MeshRenderer place;

    /// <summary>
    /// Filled lazily on the first read of cachedTransform.
    /// </summary>
    private Transform _cachedTransform;

    /// <summary>
    /// True while no pot occupies the slot; SetPot refuses to run while it is false.
    /// </summary>
    private bool _free = true;

    public Transform cachedTransform
    {
        get
        {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }

            return _cachedTransform;
        }
    }

    public bool isFree
    {
        get
        {
            return _free;
        }

        set
        {
            _free = value;
        }
    }

    public Pot pot
    {
        get
        {
            return _pot;
        }
    }

    public void ShowPlace(bool show)
    {
        if (place == null)
        {
            return;
        }

        place.enabled = show;
    }

    /// <summary>
    /// Returns false without any change when the slot is occupied. Otherwise the pot sits at the
    /// slot's local origin. Its field item moves under the stand at the slot's local position and
    /// is added to the stand's field children.
    /// </summary>
    public bool SetPot(Pot p)
    {
        if (!isFree)
        {
            return false;
        }

        _pot = p;
        // UnsetPot parents the field item under the pot, so detaching it first keeps it from
        // following the pot into the slot.
        pot.gFieldPositionController.gFieldItem.cachedTransform.parent = null;
        p.gFieldPositionController.gFieldItem.useWorldPos = false;
        pot.gFieldPositionController.updatePosition = false;
        stand.gFieldItem.gFieldChildren.Add(pot.gFieldPositionController.gFieldItem);
        isFree = false;
        pot.cachedTransform.parent = cachedTransform;
        pot.transform.localPosition = Vector3.zero;
        pot.gFieldPositionController.enabled = false;
        Vector3 cachedPosition = pot.gFieldPositionController.gFieldItem.cachedTransform.position;
        pot.gFieldPositionController.gFieldItem.cachedTransform.parent = stand.cachedTransform.transform;
        pot.gFieldPositionController.gFieldItem.cachedTransform.localPosition = cachedTransform.localPosition;
        // Set after the move so previousPosition matches where the item now sits.
        pot.gFieldPositionController.gFieldItem.previousPosition = pot.gFieldPositionController.gFieldItem.cachedTransform.position;
        pot.potPosition = this;

        // Reruns the stand's depth grouping now that the pot is parented under the slot.
        if (stand.deepController != null)
        {
            stand.deepController.Init();
        }

        return true;
    }

    /// <summary>
    /// Returns false when nothing is held. It also forces isFree back to true, so a slot whose pot
    /// is missing becomes usable again.
    /// </summary>
    public bool UnsetPot()
    {
        if (isFree || pot == null)
        {
            isFree = true;
            return false;
        }

        // Undoes SetPot's field item changes only when the controller and its item still exist.
        if (pot.gFieldPositionController != null && pot.gFieldPositionController.gFieldItem != null)
        {
            pot.gFieldPositionController.enabled = true;
            pot.gFieldPositionController.gFieldItem.useWorldPos = true;
            pot.gFieldPositionController.updatePosition = true;
            pot.gFieldPositionController.gFieldItem.cachedTransform.parent = pot.cachedTransform;
            stand.gFieldItem.gFieldChildren.Remove(pot.gFieldPositionController.gFieldItem);
        }

        isFree = true;
        // The world position is saved before reparenting and restored afterwards, so the pot stays
        // where it was.
        Vector3 cachedPosition = pot.transform.position;

        // When there is no GUI roof, the pot keeps the slot as its parent.
        if (Service.GuiService.instance.guiManager != null && Service.GuiService.instance.guiManager.roof != null)
        {
            pot.cachedTransform.parent = Service.GuiService.instance.guiManager.roof.transform;
        }

        pot.cachedTransform.position = cachedPosition;
        pot.potPosition = null;
        _pot = null;

        return true;
    }

    /// <summary>
    /// Only in dev mode does the slot adopt a child pot at start; otherwise ComponentStageInit does
    /// it.
    /// </summary>
    private void Start()
    {
        if (!Service.ContextService.dev)
        {
            return;
        }

        if (_pot == null)
        {
            _pot = GetComponentInChildren<Pot>();
        }

        if (_pot != null)
        {
            SetPot(_pot);
        }
    }

    public void InitContext()
    {
        _InitContext();
    }

    protected void _InitContext()
    {
        Service.ContextService.instance.AddStage(this);
    }

    /// <summary>
    /// Prefers an assigned pot, falls back to the first Pot found among the children, then seats
    /// it. With no pot found, the slot stays free.
    /// </summary>
    public void ComponentStageInit()
    {
        if (_pot == null)
        {
            _pot = GetComponentInChildren<Pot>();
        }

        if (_pot != null)
        {
            SetPot(_pot);
        }
    }
}
