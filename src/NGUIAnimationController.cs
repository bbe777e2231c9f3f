/*
 * Adds nothing to `AnimationController`, so it keeps the flag-only behaviour.
 */
using UnityEngine;

public class NGUIAnimationController : AnimationController {
}
