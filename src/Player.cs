/*
 * Keeps the player's money in step with the current level's progress data and registers this
 * player with PlayerService. There are two start-up paths. When ContextService.dev is set, Awake
 * and Start link the player, seed the starting money and subscribe to sales. Otherwise those
 * methods return early, and the stage methods that InitContext registers do the linking and
 * subscribing instead. Each sale then adds its revenue to the progress data and copies the total
 * into money.
 */
using UnityEngine;
using Service;

public class Player : MonoBehaviour, IServiceStageInit, IHandlersStageInit, IComponentStageInit {
    [HideInInspector]
    public float money;

    //~properties variables
    protected System.Collections.Generic.List<AbstractAction> _actions;



    public Player() {

    }

    //~ handlers
    private void OnSellProduct(float price, int count) {
        LevelProgressData levelProgressData = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData;
        // Mathf.Ceil rounds the sale total up, so price 2.5 and count 3 give 7.5 and add 8. The
        // chained assignment writes the new total into the progress data first and then copies
        // that same value into money.
        money = levelProgressData.money += Mathf.Ceil(price * count);
    }

    //~methods
    private void Awake() {
        // Outside dev mode nothing happens here; the staged init does the linking instead.
        if (!ContextService.dev)
            return;
        _actions = PlayerService.instance.availableActions;
        PlayerService.instance.playerGameObject    = gameObject;
        PlayerService.instance.Player = this;

        _Init();
    }
    private void Start() {
        if (!ContextService.dev)
            return;
        ShopService.instance.priceManager.onSellProduct += OnSellProduct;
    }
    private void _Init() {
        // Sets both the progress data's _money and this money to the roof manager's startMoney.
        // The money label is refreshed only when a moneyProfileData exists.
        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData._money = money = Service.GameService.instance.roofManager.startMoney;
        if (Service.GameService.instance.moneyProfileData != null) {
            Service.GameService.instance.moneyProfileData._viewValue = money;
            Service.GameService.instance.moneyProfileData.UpdateLabel();
        }
    }
    private void OnDestroy() {
        // Removes the handler that either Start or HandlersStageInit added.
        ShopService.instance.priceManager.onSellProduct -= OnSellProduct;
    }

    //~Implemented interface methods
    public void InitContext() {
        _InitContext();
    }
    protected void _InitContext() {
        ContextService.instance.AddStage(this as IServiceStageInit);
        ContextService.instance.AddStage(this as IHandlersStageInit);
        ContextService.instance.AddStage(this as IComponentStageInit);
    }
    public void ServiceStageInit() {
        PlayerService.instance.playerGameObject = gameObject;
        PlayerService.instance.Player = this;
    }
    public void HandlersStageInit() {
        ShopService.instance.priceManager.onSellProduct += OnSellProduct;
    }
    public void ComponentStageInit() {
        // Unlike _Init, this writes the current money into the progress data rather than resetting
        // it to startMoney.
        Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money = money;

        _actions = Service.PlayerService.instance.availableActions;
    }
}
