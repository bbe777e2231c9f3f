/*
 * Serializable roof styles after None at zero; American has three variants.
 */
using System;

[Serializable]
public enum RoofTypes
{
    None,
    American_1,
    American_2,
    Italian,
    Mexican,
    Asian,
    American_3
}
