/*
 * Lists the kinds of factory as one integer sequence. None comes first, so it has value 0 and is
 * what an unassigned FactoryTypes field holds.
 */
using UnityEngine;

namespace Service {
    public enum FactoryTypes {
        None,
        AppleJuicer,
        MultiJuicer,
        FishFarm,
        SaladFactory,
        SushiFactory,
        MarinadeFactory,
        BouquetFactory,
        CatchupFactory,
        ChipsFactory,
        ConserveFactory,
        FruitSyrupFactory,
        JamFactory,
        SugarFactory,
        PotatoChipsFactory,
        PepperChipsFactory,
        MushroomChipsFactory,
        RollsFactory,
        Bouquet1Factory
    }
}
