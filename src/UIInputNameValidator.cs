using UnityEngine;

/// <summary>
/// Checks a player name by the rule of profileNameChangeProcessor.validate and shows why a name is
/// refused in a tip next to the name input.
/// </summary>
public class UIInputNameValidator : MonoBehaviour
{
	public GameObject nameValidationTip;
	public UILabel nameValidationTipLabel;

	/// <summary>
	/// Indexed by the validation code, so codes 1 to 3 need at least four entries.
	/// </summary>
	public string[] validationMessages;

	/// <summary>
	/// A valid name hides the tip; a refused one shows the message for its code.
	/// </summary>
	public bool ValidateName(string name)
	{
		int validationResult = profileNameChangeProcessor.validate(name);
		if (validationResult != 0)
		{
			nameValidationTipLabel.text = validationMessages[validationResult];
			NGUITools.SetActive(nameValidationTip, true);
			return false;
		}
		HideTipNotValidate();
		return true;
	}

	/// <summary>
	/// Also sent by message to the name input's object, so the tip does not stay above a dialog.
	/// </summary>
	private void HideTipNotValidate()
	{
		NGUITools.SetActive(nameValidationTip, false);
	}
}
