/*
 * Manages the map's roofs. Awake numbers them by list position. Start binds each roof to its
 * profile progress entry, passes the saved roof to the level cards controller and forces an
 * immediate redraw. UnselectAllExcept selects one roof's button and deselects the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapRoofsController : MonoBehaviour
{
	public MapLevelCardsController levelCardsController;
	
	public List<MapRoof> roofs;

	public void UpdateView(bool force = false)
	{
		foreach(MapRoof roof in roofs)
		{
			roof.UpdateView(force);	
		}	
	}
	
	public void UnselectAllExcept(MapRoof except)
	{
		if(roofs == null)
		{
			return;	
		}
		
		foreach(MapRoof roof in roofs) 
		{
			if(roof != except)
			{
				roof.buttonDisabled.Select(false);	
			}
			else
			{
				roof.buttonDisabled.Select(true);	
			}
		}
	}

	void Awake()
	{
		if(roofs == null)
		{
			return;	
		}
		
		for(int i = 0, n = roofs.Count; i < n; i++)
		{
			MapRoof mapRoof = roofs[i];
			mapRoof.index = i;
		}
	}

	void Start()
	{
		Service.ProfileProgress progress = Service.GameService.instance.gameProgress.profile.profileProgress;
		
		foreach(MapRoof roof in roofs)
		{
			roof.model = progress[roof.roofUid];	
		}

        // If the saved roof differs from the controller's current one, the setter starts the
        // animated hide and refresh of the cards; if it is the same, nothing happens.
        levelCardsController.roofUid = Service.GameService.instance.gameProgress.profile.profileProgress.roofUid;
        UpdateView(true);
	}
}
