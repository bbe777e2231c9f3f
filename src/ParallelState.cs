/// <summary>
/// Offers each action to every child, not only to turned-on ones and without stopping at the first
/// taker, and reports true if any child accepted it.
/// </summary>
public class ParallelState : ComposeState {

    public override bool ApplyAction(AvailableAction action, object[] args) {
        bool isApplied = false;

        if (_states != null){
            foreach (AbstractState state in _states){
                if (state != this && state.ApplyAction(action, args)){
                    isApplied = true;
                }
            }
        }

        _ReportFinishOnce();

        return isApplied;
    }
}
