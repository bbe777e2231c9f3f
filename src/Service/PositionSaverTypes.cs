/*
 * Categories for position saving. PotStand is first, so it is 0 and the default.
 */
using UnityEngine;

namespace Service {
	public enum PositionSaverTypes {
		PotStand,
		PotTree,
		Basket,
		Can,
		HaulmBasket,
		Decor,
		Factory,
        HaulmBox,
        Soil,
        UnlockedLadder,
        UnlockedLift
	}
}
