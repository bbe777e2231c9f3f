/*
 * Tracks a currency: money, crystals or stars. The handler is attached to the progress event
 * dispatcher under the digital data type that S_Currency2DigitalData maps the currency to. In
 * checkBalance mode, progress is set to the current balance, both on each change and when
 * preparing to start. Otherwise only increases add to progress.
 */
using UnityEngine;

public class EarnQuest : BaseQuest
{
    public EarnQuest(int uid, QuestDescriptorData data, QuestCustomerTypes customerType)
        : base(uid, data, customerType)
    {
    }

    int _GetBalance()
    {
        switch (_data.currencyType)
        {
            case Service.CurrencyTypes.Money: return Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.moneyRoundInt;
            case Service.CurrencyTypes.Crystals: return Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystalsRoundInt;
            case Service.CurrencyTypes.Stars: return Service.GameService.instance.gameProgress.profile.profileProgress.progressData.starsRoundInt;
        }

        // For any other currency, the current counter is returned, leaving progress unchanged.
        return timesToCompleteCounter;
    }

    protected override void _CustomHandlers(GameProgressEventDispatcher eventDispatcher, bool addHandlers)
    {
        if (addHandlers)
        {
            var ge = Service.GameService.instance.gameProgress.eventDispatcher;
            // The delegate stored for that data type is read, combined with the handler and
            // written back. Removal stores it back with the handler subtracted.
            var d = ge[Service.QuestsService.S_Currency2DigitalData(_data.currencyType)];
            ge[Service.QuestsService.S_Currency2DigitalData(_data.currencyType)] = d + DigitalDataHandler;
        }
        else
        {
            var ge = Service.GameService.instance.gameProgress.eventDispatcher;
            var d = ge[Service.QuestsService.S_Currency2DigitalData(_data.currencyType)];
            ge[Service.QuestsService.S_Currency2DigitalData(_data.currencyType)] = d - DigitalDataHandler;
        }
    }
	
    void DigitalDataHandler(Service.DigitalDataTypes dataType, float oldValue, float newValue)
    {
        if (_CheckStrickFlow() == false) return;

        if (_data.checkBalance)
        {
            // The balance replaces the counter, so spending lowers progress in this mode.
            timesToCompleteCounter = _GetBalance();
            base.OnGameEvent(null);
        }
        else if (newValue > oldValue)
        {
            // Only the whole part of a rise counts. For example, going from 10.7 to 13.2 gives a
            // rise of 2.5, which adds 2, and the fraction is lost. Decreases are ignored.
            timesToCompleteCounter += Mathf.FloorToInt(newValue - oldValue);
            base.OnGameEvent(null);
        }
    }
    
    public override void _CustomPrepareToStart()
    {
        if(_CheckStrickFlow() == false) return;

        if (_data.checkBalance)
        {
            // Seeding from the balance lets money already held count as soon as the quest becomes
            // active.
            timesToCompleteCounter = _GetBalance();
        }
        base._CustomPrepareToStart();
    }
}
