/*
 * A Factory subtype that adds no members of its own.
 */
using UnityEngine;

public class SugarFactory : Factory {
}
