/*
 * Completes when matching shop lots are unlocked. Handlers attach to and detach from the shop's
 * onUnlockLot. Each matching unlock adds one. OnGameEvent(null) runs after every unlock, even a
 * non-matching one. ShowHelp opens the shop tab for the lot and shows that item's help, doing
 * nothing if the lot or its item is missing.
 */
using UnityEngine;

public class UnlockShopLotQuest : BaseQuest
{
    public UnlockShopLotQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
    }

    public override void ShowHelp()
    {
        var sl = Service.ShopService.instance.shopManager.FindLot(data.lot.objectType, data.lot);
        if (sl == null) return;
        if (sl.shopItem == null) return;
        var itemsManag = Service.GuiService.instance.guiManager.guiShopManager;
        itemsManag.Open();
        itemsManag.tabController.SetActiveTab(data.lot.objectType);   
        sl.shopItem.ShowHelp(); 
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        if (addHandlers)
        {
            Service.ShopService.instance.onUnlockLot += OnUnlockLot;
        }
        else
        {
            Service.ShopService.instance.onUnlockLot -= OnUnlockLot;
        }
    }

    void OnUnlockLot(ShopLot lot)
    {
        if (_CheckStrickFlow() == false) return;
        
        if (lot.lot.SoftEquals(data.lot))
        {
            timesToCompleteCounter++;
        }

        OnGameEvent(null);
    }
    
    public override void _CustomPrepareToStart()
    {
        if (_CheckStrickFlow() == false) return;
        
        base._CustomPrepareToStart();
    }
}
