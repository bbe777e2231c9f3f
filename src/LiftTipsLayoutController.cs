/*
 * Tips layout for lifts, using the base TipsLayoutController behaviour unchanged.
 */
using UnityEngine;

public class LiftTipsLayoutController : TipsLayoutController
{
}
