/*
 * When useDefaultSettings is set, Awake fills in a delete-confirmation layout: background, depth,
 * default text, and Delete and Cancel buttons. With it off, Awake leaves every field as assigned.
 */
using UnityEngine;

// ==================================================================================== //
public class DeleteCancelDialogDefinition : DialogDefinition
{
	private void Awake()
	{
		if (!useDefaultSettings) return;
		
		dialogPosition.z = -1000f;
		dialogBackgroundScale.x = 387;
		dialogBackgroundScale.y = 156;
		dialogBackgroundSpriteName = "YesNoBack";
		// Text set before Awake is kept, and only null or empty text falls back to the default
		// question.
		if (text == null || text.Length == 0) text = "Delete Object?"; 
		textScale.x = textScale.y = 32;

		dialogType = DialogType.Ok_Cancel_Dialog;

		buttons = new ButtonDefinition[2];
		buttons[0] = new ButtonDefinition();
		buttons[1] = new ButtonDefinition();
		
		buttons[0].type = ButtonTypes.Ok;
		buttons[0].position.x = 64;
		buttons[0].position.y = -91;
		// This button keeps the Ok type, so it triggers the dialog's Ok path even though its label
		// says Delete.
		buttons[0].text = "Delete";
		buttons[0].textScale.x = buttons[0].textScale.y = 32;
		
		buttons[1].type = ButtonTypes.Cancel;
		buttons[1].position.x = 235;
		buttons[1].position.y = -91;
		buttons[1].text = "Cancel";
		buttons[1].textScale.x = buttons[1].textScale.y = 32;
	}
}
