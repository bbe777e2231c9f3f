/*
 * Lift tip model that starts locked and unlocks when a condition state is reported inactive or
 * flagged to bypass this check, announcing the change through onLockChanged.
 */
using UnityEngine;

public class LiftDataModel : GODataModel
{
    public LiftAnimationController liftAnimationController;

    private bool _used;
    private bool _locked = true;

    private event LiftDataModel.LockChangedHandler _onLockChanged;

    public LiftDataModel.LockChangedHandler onLockChanged
    {
        get { return _onLockChanged; }
        set { _onLockChanged = value; }
    }

    public bool locked
    {
        get { return _locked; }
		set
		{
			// Only a real change fires onLockChanged, so repeated unlocks raise one event.
			if (_locked != value)
			{
				bool oldValue = _locked;
		       _locked = value;
		
		       _FireLockChangedEvent(oldValue, value);
			}
		}
    }

    public bool used
    {
        get { return _used; }
        set { _used = value; }
    }

    public override void SetValue(ConditionState state, bool activated)
    {
        // This method only ever unlocks. An active state without the bypass flag leaves locked as
        // it is.
        if (activated == false || state.ignoreDataModelActivatedControl)
        {
            locked = false;
        }
    }

    private void _FireLockChangedEvent(bool oldValue, bool newValue)
    {
        this._DispatchEvent(this._onLockChanged, new object[]{this, oldValue, newValue}, "LiftDataModel.LockChanged");
    }

    public delegate void LockChangedHandler(LiftDataModel model, bool oldValue, bool newValue);
}
