/// <summary>
/// Keeps a timed state in step with its upgrade controller. On each upgrade, and once at start, it
/// prefixes the stored animation name and replays the animation when active. It also takes the
/// upgraded working time as its duration when the descriptor asks for it.
/// </summary>
public class FactoryUpgradedTimeState : TimeState {
    public FactoryUpgradeController upgradeController;

    /// <summary>
    /// Captured in _Start before the first upgrade, so the prefixes do not stack.
    /// </summary>
    private string _baseAnimationName;

    private void UpgradeHandler(UpgradeController uc){
        // Events from any other controller are ignored.
        if (uc != upgradeController){
            UnityEngine.Debug.LogWarning("FactoryUpgradedTimeState: uc != upgradeController");
            return;
        }

        animationName = uc.animationPrefix + _baseAnimationName;
        if (isActive){
            upgradeController.PlayAnimation(animationName, false, 1f);
        }

        UpgradeDescriptor upgradeDescriptor = upgradeController.upgradeDescriptor;

        // Without a working-time upgrade, the current durationTime stays.
        if (upgradeDescriptor.upgradeWorkingTime){
            durationTime = upgradeDescriptor.newWorkingTime;
        }
    }

    protected override void _Start() {
        base._Start();
        _baseAnimationName = animationName;
        if (upgradeController != null){
            upgradeController.onUpgrade += UpgradeHandler;
            UpgradeHandler(upgradeController);
        }else{
            UnityEngine.Debug.LogWarning("FactoryUpgradeTimeState: 'null' upgrade controller.");
        }
    }

    protected override void _OnDestroy(){
        base._OnDestroy();
        if (upgradeController != null){
            upgradeController.onUpgrade -= UpgradeHandler;
        }
    }

    public override void HandlersStageInit(){
        base.HandlersStageInit();
        if (upgradeController != null){
            upgradeController.onUpgrade += UpgradeHandler;
        }
    }

    public override void ComponentStageInit(){
        base.ComponentStageInit();
        if (upgradeController != null){
            UpgradeHandler(upgradeController);
        }
    }
}
