/*
 * Runs the first-launch name entry: it focuses the input on start, enables the create button only
 * for names of two or more characters, and on creation strips a trailing '|', falls back to
 * "Player1" when the name is empty, and forwards to the main menu only if the validator accepts
 * the name.
 */
using UnityEngine;

public class UIFirstStartController : MonoBehaviour 
{
    
    [SerializeField]
    private UIInput uiInput;

    [SerializeField]
    private UILabel uiLabel;

    [SerializeField]
    private UIInputNameValidator uiNameValidator;

    [SerializeField]
    private UIButtonDisabled uiBtnCreate;

    [SerializeField]
    private UIMainMenuController uiMainMenuController;
    
    public static UIFirstStartController Instance;
    
    private void Awake() 
    {
        Instance = this;
    }

    private void Start()
    {
        // Sends OnSelect to the input object's components before flagging it selected.
        uiInput.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        uiInput.selected = true;   
    }

    private void LabelModify() 
    {
        if(uiLabel.text.Length < 2) 
        {
            uiBtnCreate.Disable();
        }
        else 
        {
            uiBtnCreate.Enable();
        }
    }

    public void OnCreate() 
    {
        // The label can end with a '|' character, which is removed before the length check and
        // validation.
        if (uiLabel.text.Length > 0 && uiLabel.text[uiLabel.text.Length - 1] == '|') 
        {
            var newStr = uiLabel.text;
            uiLabel.text = newStr.Remove(uiLabel.text.Length - 1);
        }
        if(uiLabel.text.Length == 0) 
        {
            uiLabel.text = "Player1";
        }
        // Runs after the default is applied, so "Player1" also goes through the validator.
        if(uiNameValidator.ValidateName(uiLabel.text)) {
            uiMainMenuController.OnCreate();
        }
    }

}
