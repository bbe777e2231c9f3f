/*
 * Fills the end-of-level results panel from the current level's progress data. It shows crystals,
 * best money and awards, sets the star sprites, and picks a phrase and character sprites by star
 * count, disabling OK when no stars were earned. Pressing OK saves the profile, resets level and
 * profile statistics, raises the static OnOkPressedEvent and moves to the next level. The pig
 * animation is played separately and reports how long it runs.
 */
using UnityEngine;

[System.Serializable]
public class StarsReaction{
	public string girlSprite;
	public string dadSprite;
	public string phrase;
}

public class NGUIStatisticLevelController : MonoBehaviour
{
	
	public delegate void OnOkPressDelegate();
	
	/// <summary>
	/// Static, so handlers are not tied to any panel instance; ClearEvent drops them all.
	/// </summary>
	public static event OnOkPressDelegate OnOkPressedEvent;
	
	public static void ClearEvent()
	{
		OnOkPressedEvent = null;
	}
	
    [SerializeField] private UILabel uiLabelCrystals;
    [SerializeField] private UILabel uiLabelMoney;
    [SerializeField] private UILabel uiLabelBestMoney;
	[SerializeField] private UILabel uiLabelAwards;
	[SerializeField] private UILabel uiLabelYourMoney;
    [SerializeField] private NGUIPanelsController uiController;

    public ProfileData statisticMoneyProfileData;
    public ProfileData statisticMoneyBoxProfileData;
    
    [SerializeField] private PanelType panelType;
    [SerializeField] private GameObject animCoin;
    [SerializeField] private GameObject pig;
	[SerializeField] private UILabel title;
	
	[SerializeField] private UISprite girl;
	[SerializeField] private UISprite dad;
	
	[SerializeField] private StarsReaction[] reaction;
	
	[SerializeField] private UISprite[] starsSprite;
	
	[SerializeField] private UIButtonDisabled uiBtnOk;
	
	[SerializeField] private string completeCreditString = string.Empty;
	
		
	public UnityEngine.Vector3 shakeAmount;
	public float shakeTime;
	
	
   public void Init()
    {
        uiController.ShowPanel(panelType, true);
		Service.LevelProgressData levelData = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData;
		uiLabelCrystals.text = levelData.allCrystalsRoundInt.ToString();
		

		uiLabelMoney.text = "0";
		
		uiLabelBestMoney.text = Service.GameService.instance.gameProgress.profile.profileProgress.progressData.bestLevelScore.moneyRountInt.ToString();
		uiLabelAwards.text = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.achievementsCount.ToString();
		int starsCount =  Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.lastLevelStars;
		// reaction needs an entry for every possible star count, starting at zero.
		title.text = reaction[starsCount].phrase;
		girl.spriteName = reaction[starsCount].girlSprite;
		dad.spriteName = reaction[starsCount].dadSprite;
		// Hides star sprites from the last down to index starsCount and shows the rest; with 2
		// stars out of 3 only the third is hidden.
		for(int i = starsSprite.Length-1; i >= 0; --i)
		{
			starsSprite[i].enabled = i < starsCount;
			starsSprite[i].gameObject.SetActiveRecursively(i < starsCount);
		}
		
		if(starsCount == 0)
		{
			uiBtnOk.Disable();
		}
		else
		{
			uiBtnOk.Enable();
		}
		
		
		if(Service.GameService.instance.gameProgress.profile.profileProgress.progressData.moneyBox >150000f)
		{
			uiLabelYourMoney.text = completeCreditString;
		}
    }
	
	
	public void SwitchOkButton()
	{
		// Uses starsRoundInt, a different field from the lastLevelStars that Init checks.
		int stars = Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.starsRoundInt;
		if(stars == 0)
			uiBtnOk.Disable();
		else
			uiBtnOk.Enable();
	}
	
	private void OnOkPressed(GameObject sender)
	{
		// The profile is saved before the statistics are reset, and the event fires only after
		// both.
		Service.GameService.instance.canLoadPositions = false;
		Service.ProfileService.instance.SaveProfile(false);
		Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.ResetStatistic();
		Service.GameService.instance.gameProgress.profile.profileProgress.ResetStatistic();
		if(OnOkPressedEvent != null)
			OnOkPressedEvent();
		Service.GuiService.instance.guiManager.OnNextLevel(sender);
	}
	
	public float pigSpeed = 0.5f;
	public float coinSpeed = 1.0f;
	private void ShakePig()
	{
		pig.animation["pig"].speed = pigSpeed;
		pig.animation.Play();
	}

	/// <summary>
	/// Shakes the pig and returns how long its clip runs at pigSpeed.
	/// </summary>
	public float PlayPigAnimation()
	{
		ShakePig();
		// Clip length divided by speed: a 2 second clip at speed 0.5 runs 4 seconds.
		return pig.animation["pig"].length / pigSpeed;
	}
}
