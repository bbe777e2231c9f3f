/*
 * Distinguishes two hands. First is 0 and the default value.
 */
using UnityEngine;
using Service;

namespace Service
{
    public enum Hands
    {
        First,
        Second
    }
}
