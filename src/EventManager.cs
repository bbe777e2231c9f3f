/*
 * Event dispatcher type with no members beyond EventDispatcher's own.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class EventManager : EventDispatcher
{
	
}
