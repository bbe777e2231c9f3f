/*
 * Counts fruits put into a factory until every factory box is full. Each apply reads the fruit
 * from the basket passed as the second argument, checks that the factory allows it and puts one
 * fruit in; only a successful put counts. The target is the total box capacity, computed at start
 * and at ComponentStageInit.
 */
using Service;

public class FruitConditionState : ConditionState {

    private const string FRUIT_TYPES_CHOSEN_FRUIT = "_chosenFruit";
    private const string BOOL_WAS_FRUIT_CHOSEN      = "_wasFruitChosen";

    public Factory factory;

    public override bool ApplyAction(AvailableAction action, object[] args){
        if (!CanProceed(action)){
            return false;
        }

        Basket basket = null;
        // Only a two-element argument array whose second entry is a basket tool supplies a fruit;
        // otherwise the fruit type stays None.
        if (args != null && args.Length == 2){
            Tool loadTool = args[1] as Tool;
            if (loadTool.toolType == ToolTypes.Basket){
                basket = loadTool as Basket;
            }
        }

        FruitTypes fruitType = FruitTypes.None;
        if (basket != null && basket.gatheredProducts.Count > 0){
            fruitType = basket.gatheredProducts[0].fruitComponents[0].componentType;
        }

        if (factory == null){
            return false;
        }

        if (!factory.IsAllowedFruit(fruitType)){
            return false;
        }
        
        int applyIndex = factory.PutFruits(fruitType, 1);
        if (applyIndex > 0){ // it means factory was full
            return false;
        }

        // Unlike the base apply, no tips statistic or success events are sent here.
        _timesCounter++;
        if (_timesCounter >= countOfTimesToComplete){
            _isConditionTrue = true;
            _done = true;

            _SendOnCompleteMessage();

            FireStateflowFinished(this);
        }
        
        return true;
    }

    protected void _Init(){
        if (factory == null){
            return;
        }

        // Two boxes of capacity 5 give a target of 10.
        countOfTimesToComplete = 0;
        foreach (FactoryBox factoryBox in factory.model.factoryBoxes){
            countOfTimesToComplete += factoryBox.capacity;
        }
        factory.InitViews();
    }

    protected override void _OnLoadScene(Service.MementoComponent mementoComponent) {
        base._OnLoadScene(mementoComponent);
    }

    protected override  void _OnSaveScene(Service.MementoComponent mementoComponent) {
        base._OnSaveScene(mementoComponent);
    }

    protected override void _Start(){
        base._Start();
        _Init();
    }

    public override void ComponentStageInit(){
        base.ComponentStageInit();
        _Init();
    }
}
