/*
 * Lets a quest sell its lot for money. Start adds the lot to the prizes. Each event that passes
 * the strict-flow check and is affordable charges salePrice from the level money and adds one to
 * progress.
 */
using UnityEngine;

public class SaleQuest : BaseQuest
{
    public SaleQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType) : base(uid, data, customerType)
    {
        
    }
    
    public override void Start()
    {
        base.Start();

        Prize prize = new Prize();
        prize.lot = new Lot(data.lot);
        prize.prizeType = PrizeTypes.Product;
        // On the first start without a prize, any configured prizes are dropped. Setting givePrize
        // then stops later starts from clearing them again.
        if (data.givePrize == false)
        {
            data.prizes.Clear();
        }
        data.givePrize = true;
        // The product prize an earlier start added goes first.
        data.prizes.RemoveAll(p => p.prizeType == PrizeTypes.Product && p.lot.LotEquals(data.lot));
        // Removing the old product prize before adding keeps exactly one product prize for this
        // lot across repeated starts.
        data.prizes.Add(prize);
    }
	
    public override void OnGameEvent(GameEvent gameEvent)
    {
        if (_CheckStrickFlow() == false) return;
        
        Service.LevelProgress lp = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress;
                
        // An unaffordable event is ignored. With 100 money and price 30, money becomes 70 and
        // progress rises by 1; with 20 money nothing changes.
        if (data.salePrice > lp.progressData.money)
            return;

        lp.progressData.money -= data.salePrice;
        timesToCompleteCounter++;
        
        base.OnGameEvent(gameEvent);
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers) { }
}
