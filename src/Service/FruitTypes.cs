/*
 * Names crops, trees, flowers and mushrooms, placeholders such as Any, AnyOf and Random, and
 * processed goods between the product markers, all in one integer sequence.
 */
using UnityEngine;

namespace Service {
	public enum FruitTypes {
		Carrot,
		Tomato,
		Cabbage,
        /// <summary>
        /// None is 3, not 0, so an unassigned FruitTypes field holds Carrot.
        /// </summary>
        None,
        Rabbit,
        Apple,
        Bean,
        Beet,
        Garlic,
        Orange,
        Pepper,
        Pumpkin,
        Spinach,
        Strawberry,
        Apricot,
        Cherry,
        WhiteMushroom,
        ChanterelleMushroom,
        ChamomileFlower,
        ChrysanthemumFlower,
        LilyFlower,
        RedRoseFlower,
        Salad,
        Any,
        Cucumber,
        ChampignonMushroom,
        HoneyMushroom,
        Potato,
        Watermelon,
        Eggplant,
        ShiitakiMushroom,
        Rise,
        Fish,
        Sushi,
        FishFeed,
        Sugar,
        AnyOf,
        WhiteRoseFlower,
        OlivesTree,
        SunflowerFlower,
        GrapeTree,
        General,
        Random,
        RussuleMushroom,

        //product
        AppleJuice,
        /// <summary>
        /// Products continue the same numbering: AppleJuice is 44, MultiJuice 45, and so on up to
        /// Marinade at 59. Inserting any member above shifts them all.
        /// </summary>
        MultiJuice,
        Jam,
        Pepper4R,
        PotatoChips,
        PepperChips,
        MushroomChips,
        Shrimp,
        Rolls,
        Conserves,
        BouquetLilyChamomile,
        BouquetWhiteRedRoses,
        TomatoGiant,
        PumpkinGiant,
        Catchup,
        Marinade,
        //end product

    }
}
