/*
 * Groups produce into families. Box is 7 here but 1 in ProductFamilyTypes, so an integer cast
 * between the two does not map Box to Box.
 */
using UnityEngine;

namespace Service {
	public enum FruitFamilyTypes {
		None,
		Vegetable,
		Fruit,
		Mushroom,
		Flower,
		Any,
		Universal,
        Box,
        Bottle,
	}
}
