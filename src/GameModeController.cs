/*
 * Switches groups of scene objects on or off when the game mode changes. Start subscribes to the
 * game progress dispatcher's mode event and OnDestroy unsubscribes. Each descriptor whose mode
 * list holds the new mode applies its activate flag to all its targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Service;

[Serializable]
public class SwitcherDecriptor
{
	public List<GameModes> gameModes;
	public GameObject[] targetObjects;
	public bool activate = true;
	public bool recursively = true;
}

public class GameModeController : MonoBehaviour 
{
	public SwitcherDecriptor[] descriptors;
	
	private void GameModeChangedHandler(GameModes oldMode, GameModes newMode)
	{
		// Descriptors run in array order, so a later one that lists the same mode and object has
		// the final say.
		foreach (SwitcherDecriptor d in descriptors)
		{
			if (d.gameModes.Contains(newMode))
			{
				foreach (GameObject o in d.targetObjects)
				{
					if (d.recursively)
					{
						o.SetActiveRecursively(d.activate);
					}
					else
					{
						o.active = d.activate;
					}
				}
			}
		}
	}
	
	#region MONOBEHAVIOUR
	
	private void Start() 
	{
		GameService.instance.gameProgress.eventDispatcher.onGameModeChanged += GameModeChangedHandler;
	}
	
	private void OnDestroy() 
	{
		GameService.instance.gameProgress.eventDispatcher.onGameModeChanged -= GameModeChangedHandler;
	}
	
	#endregion
}
