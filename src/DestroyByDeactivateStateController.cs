/*
 * Destroys this object as soon as any controlled state deactivates.
 */
using UnityEngine;

public class DestroyByDeactivateStateController : StateController
{
    protected override void StateDeactivateHandler(AbstractState state)
    {
		Destroy(gameObject);
	}
}
