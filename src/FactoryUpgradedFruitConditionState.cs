/// <summary>
/// Keeps a factory fruit condition in step with its upgrade controller. On each upgrade, and once
/// at start, it prefixes the stored animation name, replays the animation when active, replaces or
/// resizes the factory boxes and adds allowed fruits. It then recomputes the completion target from
/// the new capacities.
/// </summary>
public class FactoryUpgradedFruitConditionState : FruitConditionState {
    public FactoryUpgradeController upgradeController;
    /// <summary>
    /// Captured in _Start before the first upgrade is applied, so each prefix replaces the last one
    /// instead of stacking.
    /// </summary>
    private string _baseAnimationName;

    private void UpgradeHandler(UpgradeController uc){
        // Events from any other controller are ignored.
        if (uc != upgradeController){
            UnityEngine.Debug.LogWarning("FactoryUpgradedFruitConditionState: uc != upgradeController");
            return;
        }

        animationName = uc.animationPrefix + _baseAnimationName;
        if (isActive){
            upgradeController.PlayAnimation(animationName, false, 1f);
        }

        UpgradeDescriptor upgradeDescriptor = upgradeController.upgradeDescriptor;

        if (upgradeDescriptor.upgradeBoxesCount){
            // The old boxes are replaced by newBoxesCount fresh ones before capacities are set, so
            // the capacity step also covers the new boxes.
            factory.model.factoryBoxes.Clear();
            for (int i = 0; i < upgradeDescriptor.newBoxesCount; i++){
                factory.model.factoryBoxes.Add(new FactoryBox());
            }
        }

        if (upgradeDescriptor.upgradeBoxCapacity){
            foreach (FactoryBox fb in factory.model.factoryBoxes){
                fb.capacity = upgradeDescriptor.newBoxCapacity;
            }
        }

        if (upgradeDescriptor.upgradeAllowedFruits){
            factory.model.allowedFruits.AddRange(upgradeDescriptor.addedFruits);
        }

        // The target becomes the summed capacity; for example, 3 boxes of 4 give 12.
        _Init();
    }

    protected override void _Start() {
        base._Start();
        _baseAnimationName = animationName;
        if (upgradeController != null){
            upgradeController.onUpgrade += UpgradeHandler;
            UpgradeHandler(upgradeController);
        }else{
            UnityEngine.Debug.LogWarning("FactoryUpgradedFruitConditionState: 'null' upgrade controller.");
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
