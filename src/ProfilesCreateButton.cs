using UnityEngine;

public class ProfilesCreateButton : MonoBehaviour
{
	public ExtendedUITextList textList;

	public UIInput input;

	/// <summary>
	/// A valid new name becomes the current profile, after the current one is saved, and joins the list.
	/// </summary>
	private void CreateProfile()
	{
		if (profileNameChangeProcessor.validate(input.text) != 0 || textList.getIndex(input.text) >= 0)
		{
			return;
		}
		Service.ProfileService.instance.SaveProfile(false);
		Service.PercistanceService.instance.CreateProfile(input.text);
		textList.Add(input.text);
	}

	/// <summary>
	/// The current profile is saved, then the typed one is read.
	/// </summary>
	private void LoadProfile()
	{
		Service.ProfileService.instance.SaveProfile(false);
		if (!Service.PercistanceService.instance.LoadProfile(input.text))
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
