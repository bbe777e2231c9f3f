using UnityEngine;

public class FirstProfileCreateButton : MonoBehaviour
{
    public UIInput input;
    
    void OnClick()
    {
        CreateProfile();
    }

    void Update()
    {
        // Enter triggers the same action as a click, but only while the input has focus.
        if (Input.GetKeyUp(KeyCode.Return) && input.selected)
        {
            CreateProfile();
        }
    }

    /// <summary>
    /// A name that passes the old screen's rule becomes the new profile, and the init-profile
    /// screen gives way to the main menu.
    /// </summary>
    void CreateProfile()
    {
        if (profileNameChangeProcessor.validate(input.text) != 0)
            return;
        Service.PercistanceService.instance.CreateProfile(input.text);
        Service.GameService.instance.gameWorkflow.ShowMainMenu();
    }
}
