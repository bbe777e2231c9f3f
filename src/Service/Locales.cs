/*
 * Lists locales. EN is 0 and the default, and RU is 1.
 */
using UnityEngine;

namespace Service {
    public enum Locales {
        EN,
        RU
    }
}
