/*
 * Condition state that counts products reported through ApplyAction and completes once the count
 * reaches countOfProductsToCondition; the count persists across save and load alongside the base
 * state fields.
 */
using UnityEngine;
using Service;

public class AnimalStockState : ConditionState {
    private const string INT32_COUNT_OF_PRODUCTS = "countOfProducts";

    public float timeToProcess;
    public int countOfProductsToCondition;
    protected int _countOfProducts;

    #region interface implementation
    public override bool ApplyAction(AvailableAction action, object[] args) {
        // Only an active, unpaused state counts allowed actions.
        if (!isActive || isPaused || !IsAllowedAction(action)) {
            return false;
        }
        // args[0] must hold a boxed int; with a target of 5, increments of 2 and 3 bring the count
        // to 5 and mark the condition true, done and reported.
        int increment = (int)args[0];
        _countOfProducts += increment;
        if (_countOfProducts >= countOfProductsToCondition) {
            _isConditionTrue = true;
            _done = true;
            _SendOnCompleteMessage();
            FireStateflowFinished(this);
        }
        return true;
    }
    #endregion

    #region save & load
    protected override void _OnLoadScene(MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
        _countOfProducts = mementoComponent.GetFieldValue<int>(INT32_COUNT_OF_PRODUCTS);
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
        mementoComponent.AddField(INT32_COUNT_OF_PRODUCTS, _countOfProducts);
    }
    #endregion
}
