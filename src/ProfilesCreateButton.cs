using UnityEngine;

public class ProfilesCreateButton : MonoBehaviour
{
	public ExtendedUITextList textList;

	public UIInput input;

	private void CreateProfile()
	{
	}

	private void LoadProfile()
	{
		if (!Service.ProfileService.instance.LoadProfile(true))
		{
			input.text = "invalid name";
		}
		else
		{
			Debug.Log("Profile has been loaded!");
		}
	}

	/// <summary>
	/// A name missing from the list creates a profile, and an existing one loads.
	/// </summary>
	private void OnClick()
	{
		if (textList.getIndex(input.label.text) < 0)
		{
			CreateProfile();
		}
		else
		{
			LoadProfile();
		}
	}

	/// <summary>
	/// Pressing Return inside the focused input always takes the create path.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Return) && input.selected)
		{
			CreateProfile();
		}
	}
}
