/*
 * Shows the level cards of one map roof, each bound to the progress entry for that roof and the
 * card's level. Setting roofUid to a new value makes the card manager hide, and its completion
 * callback refreshes the cards and shows them again. UpdateView(true) refreshes at once with no
 * animation. Awake numbers the cards by list position, and StatusSpriteDescriptor holds the sprite
 * names for the card states.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatusSpriteDescriptor
{
	public string lockedSpriteName = "smallZamok";
	public string completedSpriteName = "smallGalka";
	public string nextNotCompletedLevelSpriteName = "smallFlag";
	public string selectedSpriteName = "smallFlag";
}

public class MapLevelCardsController : MonoBehaviour
{
    public GuiMapLevelCardsManager guiMapLevelCardsManager;

    public Transform tutorialArrow;

    public List<MapLevelCard> levelCards;

	public UILabel roofName;
	
	[HideInInspector]
	public RoofTypes _roofUid = RoofTypes.American_1;
	
	public RoofTypes roofUid
	{
		get
		{
			return _roofUid;
		}
		set
		{
			// Assigning the current roof again does nothing, so no hide-and-show animation plays.
			if(_roofUid == value) 
			{
				return;	
			}
			
			_roofUid = value;
			
			UpdateView(false);
		}
	}
	
	public void UpdateView(bool force = false)
	{
		if(!force)
		{
            // The handler is registered before Hide, so the refresh waits for the hide animation's
            // completion callback.
            guiMapLevelCardsManager.onCompleteAnimation = CompleteAnimationHandler;	
            guiMapLevelCardsManager.Hide();
		}
		else
		{	
			_UpdateView();
		}
	}

    public void ShowArrow(bool show)
    {
        if (show)
        {
            tutorialArrow.localScale = Vector3.one;
        }
        else
        {
            // Scaling to almost zero hides the arrow while its object stays active.
            tutorialArrow.localScale = GuiWindowManager.__vectorAlmostZero;
        }
    }

	void CompleteAnimationHandler()
	{
        // Cleared first, so a later hide refreshes again only if UpdateView registers the handler
        // anew.
        guiMapLevelCardsManager.onCompleteAnimation = null;
		
		_UpdateView();
		
		guiMapLevelCardsManager.Show();
	}
	
	public void _UpdateView()
	{
        guiMapLevelCardsManager.onCompleteAnimation = null;

		Service.ProfileProgress progress = Service.GameService.instance.gameProgress.profile.profileProgress;
		
		roofName.text = roofUid.ToString();
		
		foreach(MapLevelCard card in levelCards)
		{
			card.model = progress[roofUid, card.levelUid];
		}

        if (Service.GameService.instance.gameProgress.profile.showTutorialArrow)
        {
            ShowArrow(true);
            // Clearing the profile flag means the arrow is shown on one refresh only, not on every
            // later one.
            Service.GameService.instance.gameProgress.profile.showTutorialArrow = false;
        }
	}
	
    void Awake()
    {
        if (levelCards == null)
        {
            return;
        }

        for (int i = 0, n = levelCards.Count; i < n; i++)
        {
            MapLevelCard card = levelCards[i];
            // index records the card's position in levelCards.
            card.index = i;
        }
    }
}
