/*
 * Scrolls an awards screen vertically by moving a UI camera between a top and a bottom marker
 * object, and moves a set of shift buttons by the same amounts so they keep their place on screen.
 * Mouse wheel input drives iTween relative moves of a fixed step, clamped to the markers. Input
 * starts once the screen is activated: at once in HUD mode, after one second otherwise. Per-frame
 * tween callbacks snap the camera back if it passes a marker, and the up/down buttons follow the
 * target position. Going back either resets the camera directly (HUD) or tweens it to the origin
 * while dragging the buttons along, then restores positions and returns to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using Service;
using UnityEngine;

public class UIAwardsController : MonoBehaviour
{

    /// <summary>
    /// Duration in seconds of each wheel-driven scroll tween.
    /// </summary>
    [SerializeField]
    private float time;

    /// <summary>
    /// World-space distance the camera moves per wheel tick, before clamping to the markers.
    /// </summary>
    [SerializeField]
    private float step;

    /// <summary>
    /// Duration in seconds of the return tween to the origin in non-HUD mode.
    /// </summary>
    [SerializeField]
    private float backTime;
    
    [SerializeField]
    private GameObject uiCamera;

    /// <summary>
    /// Cached in Start; OnBack reads its orthographicSize.
    /// </summary>
    private Camera uiCameraScript;

    [SerializeField]
    private UIButtonDisabled uiBtnDUp;

    [SerializeField]
    private UIButtonDisabled uiBtnDDown;

    [SerializeField]
    private UIImageButton uiBtnBack;

    [SerializeField]
    private List<GameObject> shiftButtons;

    [SerializeField]
    private Transform panelAwardsTransform;

    /// <summary>
    /// Local y of the awards panel captured in Start and restored by OnCompleteBack.
    /// </summary>
    private float startPanelAwardsPosition;

    /// <summary>
    /// Top scroll limit: OnUp never targets a y above this marker, and CheckPos snaps back to it.
    /// </summary>
    [SerializeField]
    private GameObject startCameraPosition;

    /// <summary>
    /// Bottom scroll limit, mirrored by OnDown and CheckEndPos.
    /// </summary>
    [SerializeField]
    private GameObject endCameraPosition;

    /// <summary>
    /// Camera y at the previous back-tween update, so OnBackMoveStep can move the buttons by the
    /// per-frame delta.
    /// </summary>
    private float lastCameraPosition;
    
    public List<AchievementItem> achievements;

    /// <summary>
    /// World positions captured in Start, index-aligned with shiftButtons.
    /// </summary>
    private List<Vector3> shiftButtonsStartPositions;
    
    public static UIAwardsController Instance;

    public Vector3 StartPosition
    {
        get { return startCameraPosition.transform.position; }
    }

    /// <summary>
    /// Gates wheel input in Update; set by ActivateNavigation and cleared by OnBack.
    /// </summary>
    private bool isAwardMenuNavigationActive;
    
    public bool isHUD = true;

    /// <summary>
    /// The main menu calls this with no argument, so menu mode is the default and wheel input is
    /// delayed.
    /// </summary>
    public void AwardScreenActivated(bool isHUD = false)
    {
        this.isHUD = isHUD;
        if(isHUD)
        {
            ActivateNavigation();
        }
        else
        {
            // Invoked by name so that OnBack can cancel it with CancelInvoke if the user leaves
            // within the second.
            Invoke("ActivateNavigation", 1);    
        }
        UpdateAchievs();
        for (int i = 0; i < shiftButtons.Count; i++)
        {
            shiftButtons[i].SetActiveRecursively(true);    
        }

        // The up button is hidden because the screen is treated as opening at the top marker.
        ActivateButton(uiBtnDUp, false);
    }

    void ActivateNavigation()
    {
        isAwardMenuNavigationActive = true;
    }

    private void Awake()
    {
        Instance = this;
    }
    
    private void Start()
    {
        shiftButtonsStartPositions = new List<Vector3>();
        foreach (var shiftButton in shiftButtons)
        {
            shiftButtonsStartPositions.Add(shiftButton.transform.position);
        }
        startPanelAwardsPosition = panelAwardsTransform.localPosition.y;
        uiCameraScript = uiCamera.GetComponent<Camera>();
    }
    
    private void Update()
    {
        if(!isAwardMenuNavigationActive)
        {
            return;
        }
        // Positive wheel values scroll up and negative ones scroll down; zero does nothing.
        if(Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            OnUp();
        }
        else if(Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            OnDown();
        }
    }

    private void OnBack()
    {
        CancelInvoke("ActivateNavigation");
        isAwardMenuNavigationActive = false;
        if(isHUD)
        {
            // CheckPos snaps the shift buttons back to their start positions only when the start
            // marker lies below y 0; because it also moves the camera, the camera is set to the
            // origin again afterwards.
            uiCamera.transform.position = new Vector3(0, 0, -2000);
            CheckPos();
            uiCamera.transform.position = new Vector3(0, 0, -2000);
            GameService.instance.gameWorkflow.enableWaitStatistic = true;    
            return;
        }
        
        // Puts the camera at y = -2·orthographicSize; e.g. size 300 and camera y -500 give dY =
        // -600 + 500 = -100. The panel moves by the same amount and is pushed 1000 in z, which
        // OnCompleteBack undoes.
        var dY = -2*uiCameraScript.orthographicSize - uiCamera.transform.position.y;
        uiCamera.transform.Translate(0, dY, 0);
        panelAwardsTransform.Translate(0, dY, 1000);
        // initilize table to put in the iTween
        Hashtable parametrsSecondMovement = new Hashtable();
        parametrsSecondMovement.Add("position", new Vector3(0, 0, -2000));
        parametrsSecondMovement.Add("time", backTime);
        parametrsSecondMovement.Add("easetype", iTween.EaseType.linear);
        parametrsSecondMovement.Add("oncomplete", "OnCompleteBack");
        parametrsSecondMovement.Add("onupdate", "OnBackMoveStep");
        parametrsSecondMovement.Add("onupdatetarget", gameObject);
        parametrsSecondMovement.Add("oncompletetarget", gameObject);
        
        iTween.MoveTo(uiCamera, parametrsSecondMovement);
        // Must be read after the jump above so that the first OnBackMoveStep delta is measured
        // from the new position.
        lastCameraPosition = uiCamera.transform.position.y;

        foreach (var shiftButton in shiftButtons)
        {
            shiftButton.SetActiveRecursively(false);    
        }
    }

    private void OnBackMoveStep()
    {
        var currUiCameraPosition = uiCamera.transform.position.y;
        var targetPosition = Mathf.Min(currUiCameraPosition, startCameraPosition.transform.position.y);
        foreach (var shiftButton in shiftButtons)
        {
            // Each button moves by the camera's change since the last update, so the deactivated
            // buttons track the tweening camera.
            shiftButton.transform.Translate(0, currUiCameraPosition-lastCameraPosition, 0);
        }
        lastCameraPosition = currUiCameraPosition;
    }
    
    private void OnCompleteBack()
    {
        panelAwardsTransform.Translate(0, startPanelAwardsPosition-panelAwardsTransform.localPosition.y, -1000);
        for (int i = 0; i < shiftButtons.Count; i++)
        {
            // Restores each button's start y; this depends on shiftButtonsStartPositions matching
            // shiftButtons index for index.
            shiftButtons[i].transform.Translate(0, shiftButtonsStartPositions[i].y - shiftButtons[i].transform.position.y, 0);
        }
        UIMainMenuController.Instance.OnMain();
    }
    
    private void OnUp()
    {
        var currUiCameraPosition = uiCamera.transform.position.y;
        // Clamps to the top marker; e.g. camera -500, step 200, marker -400 give target -400, and
        // the amount down·(-100) moves up 100.
        var targetPosition = Mathf.Min(currUiCameraPosition + step, startCameraPosition.transform.position.y);
        
        iTween.MoveAdd(uiCamera, iTween.Hash("amount", Vector3.down * (currUiCameraPosition - targetPosition), "time", time,
            "onupdate", "CheckPos", "onupdatetarget", gameObject));
        foreach (var shiftButton in shiftButtons)
        {
            iTween.MoveAdd(shiftButton, Vector3.down * (currUiCameraPosition - targetPosition), time);    
        }
        
        // Buttons are updated from the target at once, not when the tween ends.
        OnChangePosition(targetPosition);
    }

    private void OnDown()
    {
        var currUiCameraPosition = uiCamera.transform.position.y;
        // Clamps to the bottom marker; e.g. camera -500, step 200, marker -600 give target -600
        // and a move of 100 downward.
        var targetPosition = Mathf.Max(currUiCameraPosition - step, endCameraPosition.transform.position.y);
        // Wheel ticks during a tween start from the mid-tween camera y, so moves can stack;
        // CheckEndPos catches any overshoot.
        iTween.MoveAdd(uiCamera, iTween.Hash("amount", Vector3.down * (currUiCameraPosition - targetPosition), "time", time,
            "onupdate", "CheckEndPos", "onupdatetarget", gameObject));
        foreach (var shiftButton in shiftButtons)
        {
            iTween.MoveAdd(shiftButton, Vector3.down * (currUiCameraPosition - targetPosition), time);    
        }
        OnChangePosition(targetPosition);
    }

    private void CheckPos()
    {
        var currUiCameraPosition = uiCamera.transform.position.y;
        if (currUiCameraPosition > startCameraPosition.transform.position.y)
        {
            SnapToMarker(startCameraPosition.transform.position.y, currUiCameraPosition);
        }
    }

    private void CheckEndPos()
    {
        var currUiCameraPosition = uiCamera.transform.position.y;
        if (currUiCameraPosition < endCameraPosition.transform.position.y)
        {
            SnapToMarker(endCameraPosition.transform.position.y, currUiCameraPosition);
        }
    }

    /// <summary>
    /// Moves the camera to the marker at markerY and places the buttons at their start positions
    /// shifted by the distance between that marker and the start marker.
    /// </summary>
    private void SnapToMarker(float markerY, float currUiCameraPosition)
    {
        var shift = markerY - startCameraPosition.transform.position.y;
        uiCamera.transform.Translate(0, markerY - currUiCameraPosition, 0);
        // Passing the exact marker value makes OnChangePosition's equality test match.
        OnChangePosition(markerY);
        for (int i = 0; i < shiftButtons.Count; i++)
        {
            // At the top marker the shift is 0; with the end marker 1000 below the start marker,
            // each button lands 1000 below its recorded start.
            shiftButtons[i].transform.Translate(0, shiftButtonsStartPositions[i].y + shift - shiftButtons[i].transform.position.y, 0);    
        }
    }

    private void OnChangePosition(float targetPosition)
    {
        // Uses exact float equality, which holds because clamped targets are copied straight from
        // the marker positions; mid-range targets enable both buttons.
        if(IsHighPosition(targetPosition))
        {
            ActivateButton(uiBtnDUp, false);
            ActivateButton(uiBtnDDown, true);
        }
        else if(IsLowPosition(targetPosition))
        {
            ActivateButton(uiBtnDUp, true);
            ActivateButton(uiBtnDDown, false);
        }
        else
        {
            ActivateButton(uiBtnDDown, true);
            ActivateButton(uiBtnDUp, true);
        }
    }

    private bool IsHighPosition(float targetPosition)
    {
        return targetPosition == startCameraPosition.transform.position.y;
    }

    private bool IsLowPosition(float targetPosition)
    {
        return targetPosition == endCameraPosition.transform.position.y;
    }

    private void ActivateButton(UIButtonDisabled btn, bool isActivate)
    {
        // Shows or hides the whole button object, then always calls Enable, so a shown button is
        // interactive.
        btn.gameObject.SetActiveRecursively(isActivate);
        btn.Enable();
    }

    
    private void UpdateAchievs()
    {
        foreach(var achiev in achievements)
        {
            // Looks up progress by casting the item's index to AchievementTypes, and enables the
            // award only when that achievement is completed.
            if(GameService.instance.gameProgress.profile.profileProgress.progressData.achievementsProgress.achievements[(Service.AchievementTypes)achiev.index].completed)
            {
                achiev.EnableAward(true);
            }
            else
            {
                achiev.EnableAward(false);
            }
        }
    }
}
