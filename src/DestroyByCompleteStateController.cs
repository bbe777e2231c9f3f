/*
 * Records the state whose flow finished, then in the following LateUpdate deactivates that state
 * with true and destroys this object.
 */
using UnityEngine;
using Service;

public class DestroyByCompleteStateController : StateController
{
    protected bool destroyObject = false;
    protected AbstractState _state;
    protected override void StateflowFinishedHandler(AbstractState state)
    {
        _state = state;
        destroyObject = true;
	}

    private void LateUpdate()
    {
        if(destroyObject)
        {
            _state.Deactivate(true);
            Destroy(gameObject);
        }
    }
}
