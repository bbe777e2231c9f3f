/*
 * Follows the mouse by using MouseFollowingController as its movement controller.
 */
using UnityEngine;

public class Mousable : Dragable
{
    protected override MovementController _GetMovementController()
    {
        return gameObject.GetComponent<MouseFollowingController>();
    }
}
