/// <summary>
/// A condition whose apply is exactly the base one; it only looks up the Basket on its own
/// GameObject, both in _Awake and in LinkStageInit.
/// </summary>
public class BasketRemoveFruitConditionState : ConditionState {
    public Basket basket;
    public ConditionState gatherState;
    public ConditionState[] reliedStates;

    public override bool ApplyAction(AvailableAction action, object[] args) {
        bool applyActionResult = base.ApplyAction(action, args);

        return applyActionResult;
    }

    protected override void _Awake() {
        base._Awake();
        basket = GetComponent<Basket>();
    }

    public override void LinkStageInit() {
        base.LinkStageInit();
        basket = GetComponent<Basket>();
    }
}
