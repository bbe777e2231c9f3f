/*
 * Lists tool kinds, including numbered keys for ladders and lifts.
 */
using UnityEngine;

namespace Service {
	public enum ToolTypes {
		/// <summary>
		/// Basket is first, so it is 0 and the default of an unassigned ToolTypes field. None is 7.
		/// </summary>
		Basket,
		Hoe,
		Can,
        Seed,
        FactoryProduct,
        HaulmBasket,
        Any,
        None,
        Gloves,
        Lamp,
        KeyLadder_1,
        Marinade,
        Salad,
        Pot,
        PotTree,
        Bowl,
        KeyLift_1,
        KeyLadder_2,
        KeyLift_2,
        KeyLadder_3,
        KeyLift_3,
        Pump,
        SellTube,
        HaulmBox,
        Soil,
        PotStand,
        SoilStore,
        KeyLadder_6_top,
        KeyLadder_6_bottom,
        KeyLiftt_5
	}
}
