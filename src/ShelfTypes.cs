/*
 * Serializable shelf kinds with None last, so Seeds is the default.
 */
using System;

[Serializable]
public enum ShelfTypes
{
    Seeds,
    Factories,
    Tools,
    Stock,
    Decorations,
    None
}
