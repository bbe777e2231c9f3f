/*
 * Sets its object active or inactive from activeOnStart when a controlled state activates, and
 * from activeOnFinish when a state's flow finishes.
 */
using UnityEngine;

public class BoxStateController : StateController
{
    public bool activeOnStart = false;
	public bool activeOnFinish = false;
	protected override void StateActivateHandler(AbstractState state)
	{
		gameObject.active = activeOnStart;
	}

    protected override void StateflowFinishedHandler(AbstractState state)
    {
		gameObject.active = activeOnFinish;
	}
}
