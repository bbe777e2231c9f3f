/*
 * Product families: None is 0, Box is 1 and Bottle is 2.
 */
using UnityEngine;

namespace Service {
    public enum ProductFamilyTypes {
        None,
        Box,
        Bottle,
    }
}
