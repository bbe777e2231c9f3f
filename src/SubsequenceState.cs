/// <summary>
/// Runs a nested state manager, reached through proxyActionController, as one state. Activation and
/// deactivation go to the nested manager before this state, and actions go to the proxy controller.
/// The nested flow's finish, subscribed in _Start and HandlersStageInit, only marks this state
/// done.
/// </summary>
public class SubsequenceState : AbstractState {
    public ProxyActionController proxyActionController;

    public override void Activate(){
        proxyActionController.stateManager.Activate();
        base.Activate();
    }
    
    public override void Deactivate(bool force){
        proxyActionController.stateManager.Deactivate(force);
        base.Deactivate(force);
    }

    public override bool ApplyAction(AvailableAction action, object[] args){
        bool isApplied = false;

        // Completion is only reported once, on an apply after the nested flow has finished, not
        // when the finish event arrives.
        isApplied = proxyActionController.ApplyAction(action, args);
        _ReportFinishOnce();

        return isApplied;
    }

    private void SubsequenceStateflowFinishedHandler(AbstractState lastState){
        _done = true;
    }

    protected override void _Start() {
        base._Start();
        proxyActionController.stateManager.onStateflowFinished += SubsequenceStateflowFinishedHandler;
    }

    protected override void _OnDestroy(){
        base._OnDestroy();
        // Unsubscribes so that the destroyed state no longer receives the nested manager's finish.
        proxyActionController.stateManager.onStateflowFinished -= SubsequenceStateflowFinishedHandler;
    }

    public override void HandlersStageInit(){
        base.HandlersStageInit();
        proxyActionController.stateManager.onStateflowFinished += SubsequenceStateflowFinishedHandler;
    }
}
