/*
 * Fills the inherited dialog fields in Awake with a fixed Yes/Cancel layout, unless
 * useDefaultSettings is cleared.
 */
using UnityEngine;

/// <summary>
/// Dialog definition for main menu dialog.
/// </summary>
public class MainMenuDialogDefinition : DialogDefinition
{
	private void Awake()
	{
		if (!useDefaultSettings)
		{
			return;
		}

		dialogPosition.z = -1000f;

		dialogBackgroundScale.x = 387f;
		dialogBackgroundScale.y = 156f;
		dialogBackgroundSpriteName = "YesNoBack";

		// Only an empty text is replaced, so text set in the inspector survives.
		if (text == null || text.Length == 0)
		{
			text = "Are you sure?";
		}

		textScale.x = textScale.y = 32f;

		dialogType = DialogType.Ok_Cancel_Dialog;
		// Buttons are replaced every time, discarding any set in the inspector.
		buttons = new ButtonDefinition[2];
		buttons[0] = new ButtonDefinition();
		buttons[1] = new ButtonDefinition();

		buttons[0].type = ButtonTypes.Ok;
		buttons[0].position.x = 64f;
		buttons[0].position.y = -91f;
		buttons[0].text = "Yes";
		buttons[0].textScale.x = buttons[0].textScale.y = 32f;

		buttons[1].type = ButtonTypes.Cancel;
		buttons[1].position.x = 235f;
		buttons[1].position.y = -91f;
		buttons[1].text = "Cancel";
		buttons[1].textScale.x = buttons[1].textScale.y = 32f;
	}
}
