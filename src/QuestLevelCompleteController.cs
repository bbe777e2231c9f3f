/*
 * Counts finished state flows and sets GameService's level-completed flag once the count equals
 * the number of controlled states. Every finish event counts, including repeated finishes from the
 * same state.
 */
using UnityEngine;
using Service;

public class QuestLevelCompleteController : StateController
{
    protected int _counter = 0;
	protected override void StateflowFinishedHandler(AbstractState state)
    {
        ++_counter;
		if(_counter == controlledStates.Length)
		{
            GameService.instance.isLevelCompleted = true;
        }
        base.StateflowFinishedHandler(state);
	}
}
