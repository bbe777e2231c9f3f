/*
 * Icon controller variant whose pause handling has an empty body, while its deactivation and start
 * overrides only defer to the base icon behaviour.
 */
using UnityEngine;
using Service;

public class IconWeedStateController : IconStateController
{
    protected Tool _haulmBasket;

    protected override void StatePausedHandler(AbstractState state)
    {
    }
    protected override void StateDeactivateHandler(AbstractState state)
    {
        base.StateDeactivateHandler(state);
    }
    protected override void _Start()
    {
        base._Start();
    }
}
