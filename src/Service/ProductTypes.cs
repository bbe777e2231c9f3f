/*
 * Lists product kinds. AppleJuice comes before None, so AppleJuice is 0 and is what an unassigned
 * ProductTypes field holds, while None is 1.
 */
using UnityEngine;

namespace Service {
    public enum ProductTypes {
        AppleJuice,
        None,
        Salad,
        Marinade,
        FruitSalad,
        VegetableSalad,
        FishBasket,
        SugarPack,
        Bouquet,
        Catchup,
        PotatoChips,
        Conserve,
        Jam,
        FruitSyrup,
        Sushi,
        Any,
        SimpleFruit,
        MultiJuice,
        Rolls,
        Bouquet1,
        PepperChips,
        MushroomChips
    }
}
