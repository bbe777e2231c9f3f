/*
 * When a stateflow finishes, creates the product object under the output box and builds a
 * ProduceProduct event with a single Fish component. Each box adds its full capacity to both the
 * event's Fish count and the basket, then is reset. The event is fired once, after every box has
 * been emptied.
 */
using UnityEngine;
using Service;

public class FishFarm : Factory
{
    protected override void StateflowFinishedHandler(AbstractState state)
    {
        GameObject productObject = Service.ResourcesService.instance.resourceManager.LoadFromResources(model.productPrefabName) as GameObject;
        productObject.transform.parent = outputProductsBox.cachedTransform;
        productObject.transform.localScale = Vector3.one;
        productObject.transform.localPosition = Vector3.zero;

        GameEvent ge = new GameEvent(GameEventTypes.ProduceProduct, GameEventCategories.Produce);
        ge.productType = model.product;
        ge.count = model.outputProductsCount;
        ge.components = new ProductComponent[1];
        ge.components[0] = new ProductComponent();
        ge.components[0].componentType = FruitTypes.Fish;

        Basket basket = productObject.GetComponent<Basket>();
        basket.boxObject = outputProductsBox.gameObject;

        foreach (FactoryBox box in model.factoryBoxes)
        {
            ge.components[0].count += box.capacity;
            basket.AddProduct(FruitTypes.Fish, box.capacity);
            box.Reset();
        }

        Service.GameService.instance.gameProgress.eventDispatcher.FireGameEvent(ge);
    }
}
