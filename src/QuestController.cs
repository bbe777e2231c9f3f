/*
 * State controller that overrides flow completion with an empty body, so finished flows trigger
 * nothing.
 */
using UnityEngine;
using Service;
public class QuestController : StateController
{
	protected override void StateflowFinishedHandler(AbstractState state)
	{
	}
}
