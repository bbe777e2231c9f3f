/*
 * Lists upgradable object kinds. None is 0 and SellTube is 10, and the blank-line groupings do not
 * change the numbering.
 */
using UnityEngine;

namespace Service {
	public enum UpgradeObjectTypes {
        None,

        Hoe,
        Can,
        Basket,
        HaulmBasket,
        HaulmBox,

        Lamp,
        Pot,


        Factory,
        Seed,
        SellTube


    }
}
