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

    void CreateProfile()
    {
    }
}
