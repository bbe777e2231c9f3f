/*
 * Timed stage with no action of its own; it inherits everything from BaseState.
 */
using Service;
using UnityEngine;

public class GrowState : BaseState
{
}
