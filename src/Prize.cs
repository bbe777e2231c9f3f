/*
 * Serializable reward made of a prize kind, currency and amount, an optional lot, shop lot lists
 * to add, remove, lock or unlock, and drag-and-drop lock flags. The copy constructor builds new
 * Lot objects for the single lot and for every entry of every list instead of sharing the source's
 * instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Service;

[Serializable]
public class Prize
{
    public PrizeTypes prizeType;
    public AchievementTypes achievementType;
    public CurrencyTypes prizeCurrencyType;
    public float amount;
    public bool auto = true;
    public bool lockDnD;
    public bool unlockDnD;

    public Lot lot;

    public List<Lot> addedShopLots;
    public List<Lot> removedShopLots;
    public List<Lot> lockShopLots;
    public List<Lot> unlockShopLots;

    public Prize()
    {
    }

    public Prize(Prize prize)
    {
        prizeType = prize.prizeType;
        achievementType = prize.achievementType;
        prizeCurrencyType = prize.prizeCurrencyType;
        amount = prize.amount;
        auto = prize.auto;
        lot = new Lot(prize.lot);
        addedShopLots = _LotListCopy(prize.addedShopLots);
        removedShopLots = _LotListCopy(prize.removedShopLots);
        lockShopLots = _LotListCopy(prize.lockShopLots);
        unlockShopLots = _LotListCopy(prize.unlockShopLots);
        lockDnD = prize.lockDnD;
        unlockDnD = prize.unlockDnD;
    }

    /// <summary>
    /// A null source list stays null in the copy; otherwise the copy keeps the same order and
    /// count.
    /// </summary>
    private List<Lot> _LotListCopy(List<Lot> prototype)
    {
        if (prototype == null)
            return null;
        var copy = new List<Lot>(prototype.Count);
        foreach (var lot in prototype)
            copy.Add(new Lot(lot));
        return copy;
    }
}
