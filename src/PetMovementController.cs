/*
 * Movement controller subtype that adds nothing to MovementController's behaviour.
 */
using UnityEngine;

using Service;

public class PetMovementController : MovementController
{
}
