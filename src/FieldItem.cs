/*
 * Contents of a field cell, with the same members and order as FieldItems.
 */
using UnityEngine;

[SerializeField]
public enum FieldItem
{
    Empty,
    Border,
    Searching,
    Player,
    Plant,
    Factory,
    Stock,
    Path
}
