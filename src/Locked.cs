/*
 * Provides a reference-counted lock flag that is saved and restored through the scene memento.
 * Each Lock = true raises a counter and each Lock = false lowers it, never below zero, and the
 * flag is on while the counter is positive. For example, true, true, then false leaves the counter
 * at 1, so the flag stays locked. Only the flag is saved and restored, not the counter.
 */
using UnityEngine;
using Service;

public class Locked : BaseBehaviour
{
    private const string BOOL_LOCKED = "_locked";

    private bool _locked;
    private int _lockedCounter;

    public bool Lock
    {
        get { return _locked; }
        set
        {
            if (value) {
                lockedCounter++;
            } else {
                lockedCounter--;
            }

            if (_lockedCounter > 0) {
                _locked = true;
            } else {
                _locked = false;
            }
        }
    }

    private int lockedCounter
    {
        get { return _lockedCounter; }
        set { 
            _lockedCounter = value;
            // Clamping makes extra unlocks harmless: unlocking at 0 stays at 0 and leaves the flag
            // unlocked.
            if (_lockedCounter < 0) {
                _lockedCounter = 0;
            }
        }
    }


    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);

        _locked = mementoComponent.GetFieldValue<bool>(BOOL_LOCKED);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        mementoComponent.AddField(BOOL_LOCKED, _locked);
    }
}
