/*
 * Manages the main menu's overlay panels (options, profiles, first start, exit dialog) over a
 * shared blackout background and routes menu taps. Enabling hides every overlay and then either
 * opens the first-start panel or shows the current profile's name. Awards and credits first hide
 * the bottom panel through the panel hider, and the camera animation plays only in its completion
 * callback; OnMain shows the panel again afterwards. Creating a first profile hides the overlays,
 * creates the profile through the persistence service and asks the game workflow to show the main
 * menu.
 */
using System.Collections;
using Service;
using UnityEngine;

public class UIMainMenuController : MonoBehaviour, IWindowHideable
{

    [SerializeField]
    private bool isFirstStart ;

    [SerializeField]
    private GameObject uiBackgroundBlackout;

    [SerializeField]
    private GameObject uiOptionsPanel;

    [SerializeField]
    private GameObject uiProfilesPanel;

    [SerializeField]
    private GameObject uiFirstStart;

    [SerializeField]
    private UIProfilesMenuController uiProfilesMenuController;

    /// <summary>
    /// OnCreate reads the new profile name from this label.
    /// </summary>
    [SerializeField]
    private UILabel uiLabelFirstStartName;

    [SerializeField]
    private UILabel uiLabelNickname;

    [SerializeField]
    private UIPanel uiPanelExitDialog;
    
    [SerializeField]
    private Transform uiCamera;
    
    [SerializeField]
    private UIMainMenuPanelHider panelHider;
    
    public static UIMainMenuController Instance;
    
    private void Awake() 
    {
        Instance = this;
    }

    private void OnEnable() 
    {
        HideAllWindows();
        if(GameService.instance.gameProgress.isFirstLaunch) 
        {
            OnFirstStart();
        }
        else 
        {
            uiLabelNickname.text = GameService.instance.gameProgress.profile.descriptor.name;    
        }
    }
    
    private void OnCreditsTapped()
    {
        Debug.Log("Credits Tapped");
        // Without a panel hider, nothing happens and the camera animation is not played.
        if(panelHider != null)
                panelHider.Hide(delegate() {
                    uiCamera.animation.enabled = true;
                    uiCamera.animation.Play("left");
                });
    }

    private void OnCreditsBackTapped()
    {
        Debug.Log("Credits Tapped");
        // Tweens the camera back to the origin over one second; at the end OnMain shows the bottom
        // panel again.
        Hashtable parametrsSecondMovement = new Hashtable();
        parametrsSecondMovement.Add("position", new Vector3(0, 0, -2000));
        parametrsSecondMovement.Add("time", 1);
        parametrsSecondMovement.Add("easetype", iTween.EaseType.linear);
        parametrsSecondMovement.Add("oncomplete", "OnMain");
        
        parametrsSecondMovement.Add("oncompletetarget", gameObject);
        
        iTween.MoveTo(uiCamera.gameObject, parametrsSecondMovement);
        
    }
    
    public void OnExitTapped()
    {
        Debug.Log("Exit Tapped");
        uiPanelExitDialog.gameObject.SetActiveRecursively(true);
        uiPanelExitDialog.enabled = true;
        uiBackgroundBlackout.active = true;
        // The dialog and the blackout are moved in x and y onto the sibling found by that name, so
        // they appear wherever that object sits; z is left unchanged.
        var uiCameraPosition = uiPanelExitDialog.transform.parent.FindChild("0.camera.mainmenu").position;
        var currPos = uiPanelExitDialog.transform.position;
        uiPanelExitDialog.transform.Translate(uiCameraPosition.x - currPos.x, uiCameraPosition.y - currPos.y, 0);
        var currBlackoutPos = uiBackgroundBlackout.transform.position;
        uiBackgroundBlackout.transform.Translate(uiCameraPosition.x - currBlackoutPos.x, uiCameraPosition.y - currBlackoutPos.y, 0);

        if (uiProfilesPanel.activeSelf)
        {
            // Tells the profiles name input to hide its validation tip, if a receiver exists.
            uiProfilesMenuController.UiInputName.SendMessage("HideTipNotValidate", SendMessageOptions.DontRequireReceiver);   
        }
        
        
    }

    private void OnAwardsTapped()
    {
        Debug.Log("Awards Tapped");
        // Activated before the hide, in non-HUD mode, so its wheel navigation starts one second
        // later.
        UIAwardsController.Instance.AwardScreenActivated();
        if(panelHider != null)
                panelHider.Hide(delegate() {
                    uiCamera.animation.enabled = true;
                    uiCamera.animation.Play ("down");
                });
    }
    
    public void OnMain()
    {
        panelHider.Show();
    }
    
    private void OnProfilesTapped()
    {
        uiProfilesPanel.SetActiveRecursively(true);
        uiBackgroundBlackout.active = true;
        uiProfilesMenuController.SetActive();
        // Child UIPanel components are enabled here; HideUIPanelsOnBlackoutBack disables them
        // again.
        foreach (var panel in uiProfilesPanel.GetComponentsInChildren<UIPanel>())
        {
            panel.enabled = true;
        }
    }
    
    private void OnOptionsTapped()
    {
        uiOptionsPanel.SetActiveRecursively(true);
        // Options data is initialised after the panel is activated.
        NGUIOptionsController.Instance.InitData();
        uiBackgroundBlackout.active = true;
    }
    
    private void OnLogoTapped()
    {
    }

    private void OnPlayTapped() 
    {
    }
    
    private void OnFirstStart() 
    {
        uiFirstStart.SetActiveRecursively(true);
        uiBackgroundBlackout.active = true;
    }
    
    public void OnCreate() 
    {
        
        var name = uiLabelFirstStartName.text;
        uiLabelNickname.text = name;
        var profileName = name;            
            var prevProfile = GameService.instance.gameProgress;

            HideAllWindows();
            // Order: overlays are hidden, the profile is created, then the workflow shows the main
            // menu.
            PercistanceService.instance.CreateProfile(profileName);
            GameService.instance.gameWorkflow.ShowMainMenu();
    }

    public void SwitchPlayer(string name) 
    {
        uiLabelNickname.text = name;
    }

    public void HideAllWindows()
    {
        HideUIPanelsOnBlackoutBack();
    }

    public void HideExitWindow()
    {
        uiPanelExitDialog.gameObject.SetActiveRecursively(false);
        uiPanelExitDialog.enabled = false;
        // The blackout stays on while any other overlay is still open.
        if (uiFirstStart.active || uiOptionsPanel.active || uiProfilesPanel.active)
        {
            uiBackgroundBlackout.active = true;
        }
        else
        {
            uiBackgroundBlackout.active = false; 
        }
    }

    private void HideUIPanelsOnBlackoutBack()
    {
        uiBackgroundBlackout.active = false;
        var uiBackgroundPosition = uiBackgroundBlackout.transform.position;
        // Moves the blackout back to x and y 0, undoing the move made in OnExitTapped.
        uiBackgroundBlackout.transform.Translate(-uiBackgroundPosition.x, -uiBackgroundPosition.y,0);
        uiOptionsPanel.SetActiveRecursively(false);
        uiProfilesPanel.SetActiveRecursively(false);
        foreach (var panel in uiProfilesPanel.GetComponentsInChildren<UIPanel>())
        {
            panel.enabled = false;
        }
        uiFirstStart.SetActiveRecursively(false);
        uiPanelExitDialog.gameObject.SetActiveRecursively(false);
        uiPanelExitDialog.enabled = false;
    }

    public void ShowPanel(PanelType type)
    {
        
    }

    public void ShowPanel(PanelType type, bool isHideOther)
    {
        // Other windows are hidden first, then the single-argument overload runs.
        if(isHideOther)
        {
            HideAllWindows();
        }
        ShowPanel(type);
    }
}
