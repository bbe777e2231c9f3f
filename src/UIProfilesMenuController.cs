/*
 * Runs the profile picker: a five-row window over the saved profile names with a scroll bar and
 * up/down buttons, a name input and two context buttons whose actions and labels follow the typed
 * name. A name matching a profile, ignoring case, gives Load and Delete. An empty name gives only
 * Cancel, and any other name gives Create and Cancel, with Create disabled at maxPlayers.
 * SetActive must run on opening, because it loads the name list that the other methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Service;

public class UIProfilesMenuController : MonoBehaviour
{
    /// <summary>
    /// Number of visible rows; listElements needs at least this many labels.
    /// </summary>
    private const int maxElemnts = 5;
    
    [SerializeField]
    private UIMainMenuController uiMainMenuController;

    [SerializeField]
    private UIScrollBar uiScrollBar;

    [SerializeField]
    private GameObject confirmDeletePlayerDialog;

    [SerializeField]
    private UILabel uiLabelLeftBtn;

    [SerializeField]
    private UIButtonDisabled uiBtnLeft;

    [SerializeField]
    private UIButtonDisabled uiBtnRight;

    [SerializeField]
    private GameObject uiTip;

    [SerializeField]
    private UILabel uiLabelRightBtn;

    [SerializeField]
    private List<UILabel> listElements;

    [SerializeField]
    private UILabel uiLabelNickname;

    [SerializeField]
    private UIInput uiInputName;

    [SerializeField]
    private string loadPlayerText;

    [SerializeField]
    private string deletePlayerText;

    [SerializeField]
    private string createPlayerText;

    [SerializeField]
    private string cancelText;
    
    [SerializeField]
    private int maxPlayers;

    [SerializeField]
    private UIButtonDisabled uiBtnSLUp;
    
    [SerializeField]
    private UIButtonDisabled uiBtnSLDown;

    private List<string> nicknames;

    /// <summary>
    /// Index into nicknames of the name shown in the first row.
    /// </summary>
    private int indexTopElement = 0;

    // action for left btn
    private Action leftBtnAction;
    // action for right btn
    private Action rightBtnAction;

    public UIInput UiInputName
    {
        get { return uiInputName; }
    }

    public void SetActive()
    {
        confirmDeletePlayerDialog.SetActiveRecursively(false);
        LoadNickNames();
        indexTopElement = 0;
        UpdateNickNameList();
        uiLabelNickname.text = GameService.instance.gameProgress.profile.descriptor.name;
        SetActualState(uiLabelNickname.text);
        uiTip.SetActiveRecursively(false);
        UpdateScrollListNavigation();
        uiInputName.selected = true;
    }

    private void LoadNickNames()
    {
        nicknames = PercistanceService.instance.GetProfilesList();
    }

    private void UpdateNickNameList()
    {
        KeepIndexInRange();
        // With 7 names and index 2, rows show names 2 to 6; with fewer than 5 names, the remaining
        // rows are blanked below.
        for(int i = 0; i < Mathf.Min(maxElemnts, nicknames.Count); i++)
        {
            listElements[i].text = nicknames[indexTopElement + i];
        }
        for (int i = Mathf.Min(maxElemnts, nicknames.Count); i < maxElemnts; i++)
        {
            listElements[i].text = string.Empty;
        }
        // Maps the index onto 0..1; e.g. 7 names at index 1 give 1/2 = 0.5.
        uiScrollBar.scrollValue = (float)indexTopElement/(nicknames.Count - maxElemnts);
        EnableScrollBarNavigationBtn(indexTopElement);
    }

    private bool NicknameAlreadyExist(string nickname)
    {
        // The comparison ignores case through ToLower, so "Bob" matches "bob".
        foreach (var nname in nicknames)
        {
            if(nickname.ToLower() == nname.ToLower())
            {
                return true;
            }
        }
        return false;
    }
    private string GetPlayerName(string nickname)
    {
        // Returns the stored spelling of a matching name, or the input unchanged when none
        // matches.
        foreach (var nname in nicknames)
        {
            if (nickname.ToLower() == nname.ToLower())
            {
                return nname;
            }
        }
        return nickname;
    }

    private void SetActualState(string currentNickName)
    {
        if(NicknameAlreadyExist(currentNickName))
        {
            leftBtnAction = LoadPlayer;
            rightBtnAction = DeletePlayer;
            uiLabelLeftBtn.text = loadPlayerText;
            uiLabelRightBtn.text = deletePlayerText;
            // Delete is allowed only while more than one profile exists.
            EnableCustomBtn(uiBtnRight, nicknames.Count>1);
            EnableCustomBtn(uiBtnLeft, true);
        }
        else if(currentNickName.Length == 0)
        {
            leftBtnAction = null;
            EnableCustomBtn(uiBtnLeft, false);
            EnableCustomBtn(uiBtnRight, true);
            rightBtnAction = Cancel;
            // The left label is left as it was, since the left button is disabled.
            uiLabelRightBtn.text = cancelText;
        }
        else
        {
            if(nicknames.Count == maxPlayers)
            {
                EnableCustomBtn(uiBtnLeft, false);
            }
            else
            {
                EnableCustomBtn(uiBtnLeft, true);
            }
            EnableCustomBtn(uiBtnRight, true);
            leftBtnAction = CreatePlayer;
            rightBtnAction = Cancel;
            uiLabelLeftBtn.text = createPlayerText;
            uiLabelRightBtn.text = cancelText;
        }
    }

    private void InputLabelModified(string inputSymbol)
    {
        // Enter submits the name through the current left action.
        if (inputSymbol == "\r" || inputSymbol == "\n" || inputSymbol == "\r\n" )
        {
            // Leaving the field drops the caret from the label the actions read, as a click does.
            uiInputName.selected = false;
            if (leftBtnAction != null)
            {
                leftBtnAction();
            }
        }
        else
        {
            // The caret character is stripped before the name is matched.
            SetActualState(uiLabelNickname.text.Replace("|", string.Empty));
        }
    }
    
    private void EnableCustomBtn(UIButtonDisabled btn, bool isEnable)
    {
        if(isEnable)
        {
            btn.Enable();
        }
        else
        {
            btn.Disable();
        }
    }

    private void OnScrollBarChanged()
    {
        // E.g. 9 names at scroll value 0.6 give (int)(0.6·4) = 2.
        indexTopElement = (int)(uiScrollBar.scrollValue * (nicknames.Count - maxElemnts)); 
        UpdateNickNameList();
        EnableScrollBarNavigationBtn(indexTopElement);
    }

    private void EnableLeftBtn(bool isEnable)
    {
        EnableCustomBtn(uiBtnLeft, isEnable);
    }

    private void EnableRightBtn(bool isEnable)
    {
        EnableCustomBtn(uiBtnRight, isEnable);
    }

    private void OnLeftBtn()
    {
        Debug.Log("create/load");
        // The left action is null only for an empty name, when the left button is disabled.
        leftBtnAction();
    }

    private void OnRightBtn()
    {
        Debug.Log("delete");
        rightBtnAction();
    }
    
    private void OnScrollDown()
    {
        Debug.Log("on scroll down");
        // May step out of range; UpdateNickNameList clamps it.
        indexTopElement++;
        UpdateNickNameList();    
    }
    
    private void OnScrollUp()
    {
        Debug.Log("on scroll up");
        indexTopElement--;
        UpdateNickNameList();
    }

    private void EnableScrollBarNavigationBtn(int index)
    {
        if(index == 0)
        {
            uiBtnSLUp.Disable();
        }
        else
        {
            uiBtnSLUp.Enable();
        }
        // The down button is disabled once the last name is in the bottom row.
        if (index == nicknames.Count - maxElemnts)
        {
            uiBtnSLDown.Disable();
        }
        else
        {
            uiBtnSLDown.Enable();
        }
    }

    // if index went out of range -> make it in the range
    private void KeepIndexInRange()
    {
        // With fewer names than rows the upper bound is negative (3 names give -2); the lower
        // clamp runs last, so the index ends at 0.
        if(indexTopElement > nicknames.Count - maxElemnts)
        {
            indexTopElement = nicknames.Count - maxElemnts;
        }
        if(indexTopElement < 0)
        {
            indexTopElement = 0;
        }
    }
    
    private void OnListElementClicked(int index)
    {
        // Blank rows past the end of the list ignore clicks.
        if(listElements[index].text == string.Empty)
        {
            return;
        }
        uiLabelNickname.text = listElements[index].text;
        SetActualState(uiLabelNickname.text);
        UiInputName.InitName();
    }
    
    private void UpdateScrollListNavigation()
    {
        // Scrolling controls appear only when there are more names than row labels.
        var isScroll = nicknames.Count > listElements.Count;
        uiScrollBar.gameObject.SetActiveRecursively(isScroll);
        uiBtnSLUp.gameObject.SetActiveRecursively(isScroll);
        uiBtnSLDown.gameObject.SetActiveRecursively(isScroll);
    }

    private void CreatePlayer()
    {
        Debug.Log("Create player");
        
        // At the limit, the tip is shown and the typed name reverts to the current profile's name.
        if(nicknames.Count == maxPlayers)
        {
            uiTip.SetActiveRecursively(true);
            uiTip.GetComponent<UITipController>().SetLabelText("Players Limit");
            uiLabelNickname.text = GameService.instance.gameProgress.profile.descriptor.name;
            SetActualState(uiLabelNickname.text);
            return;
        }
        // The name is added to the local list and shown, the player is loaded, and only then is
        // the profile created through the persistence service.
        nicknames.Add(uiLabelNickname.text);
        UpdateNickNameList();
        SetActualState(uiLabelNickname.text);
        UpdateScrollListNavigation();
        LoadPlayer();
        PercistanceService.instance.CreateProfile(uiLabelNickname.text);
    }

    private void LoadPlayer()
    {
        Debug.Log("Load player");
        uiMainMenuController.HideAllWindows();
        // The current profile is saved before switching; the nickname shown uses the stored
        // spelling, while loading uses the typed text.
        ProfileService.instance.SaveProfile(false);
        uiMainMenuController.SwitchPlayer(GetPlayerName(uiLabelNickname.text));
        PercistanceService.instance.LoadProfile(uiLabelNickname.text);
    }
    
    private void LoadPlayerAfterDeletingPrevious()
    {
        Debug.Log("Load player");
        // Unlike LoadPlayer, nothing is saved first, because the previous profile has just been
        // deleted.
        uiMainMenuController.SwitchPlayer(uiLabelNickname.text);
        PercistanceService.instance.LoadProfile(uiLabelNickname.text);
    }

    private void Cancel()
    {
        Debug.Log("Cancel");
        uiMainMenuController.HideAllWindows();
    }
    
    private void DeletePlayer()
    {
        Debug.Log("Delete player");
        confirmDeletePlayerDialog.SetActiveRecursively(true);
    }

    private void OnConfirmDelete()
    {
        Debug.Log("On confirm delete");
        ProfileService.instance.DeleteProfile(uiLabelNickname.text);
        // Removes the entry in its stored spelling.
        nicknames.Remove(GetPlayerName(uiLabelNickname.text));
        UpdateNickNameList();
        // The first visible row becomes the new selection; when it is blank, no profiles remain
        // and the current profile is cleared.
        uiLabelNickname.text = listElements[0].text;
        if(uiLabelNickname.text != string.Empty)
        {
            LoadPlayerAfterDeletingPrevious();
        }
        else
        {
            GameService.instance.gameProgress.profile = null;
        }
        // Re-anchors the scroll index at the name now shown in the first row.
        indexTopElement = nicknames.LastIndexOf(listElements[0].text);
        if(nicknames.Count <= 1)
        {
            uiBtnRight.Disable();
        }
        confirmDeletePlayerDialog.SetActiveRecursively(false);
        UpdateScrollListNavigation();
    }

    private void OnConsumeDelete()
    {
        Debug.Log("On consume delete");
        // Closes the confirmation without deleting anything.
        confirmDeletePlayerDialog.SetActiveRecursively(false);
    }
    
    private string GetPlayerName()
    {
        return uiLabelNickname.text;
    }

    /// <summary>
    /// One parameterless handler per row, each passing its row index to OnListElementClicked.
    /// </summary>
    private void OnListElementClicked0()
    {
        OnListElementClicked(0);
    }
    
    private void OnListElementClicked1()
    {
        OnListElementClicked(1);
    }
    
    private void OnListElementClicked2()
    {
        OnListElementClicked(2);
    }
    
    private void OnListElementClicked3()
    {
        OnListElementClicked(3);
    }
    
    private void OnListElementClicked4()
    {
        OnListElementClicked(4);
    }
}
