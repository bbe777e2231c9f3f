/*
 * Checks a profile name on every click or input. A valid name enables the create button, hides the
 * tip and selects the row that matches; an invalid one disables the button and shows a message.
 */
using UnityEngine;

public class profileNameChangeProcessor : MonoBehaviour
{
	public UIInput input;
	public ExtendedUITextList textList;
	
	public UIButtonDisabled createButton;
	public UILabel createButtonLabel;
	public Collider deleteButtonCollider;
	
	public GameObject nameValidationTip;
	public UILabel nameValidationTipLabel;
	
	public string[] validationMessages;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnClick ()
	{
		process(input.text);
	}
	
	void OnInput (string text)
	{
		// Reads input.text instead of the passed text.
		process(input.text);
	}
	
	public void process (string text)
	{
		int validationResult;
		
		if ((validationResult = validate(text)) == 0)
		{
			createButton.Enable();
			NGUITools.SetActive(nameValidationTip, false);
			int index = textList.getIndex(text);
			// A name already in the list can be loaded or deleted; a new one can only be created.
			createButtonLabel.text = (index >= 0) ? "Load" : "Create";
			deleteButtonCollider.enabled = index >= 0;
			// Subtracting the scroll cancels the scroll that setSelectedIndex adds back, so the
			// absolute index is kept; -1 stays -1, which hides the highlight.
			textList.setSelectedIndex(index - (int)textList.extendedMScroll);
		}
		else
		{
			createButton.Disable();
			// validationMessages is indexed by the codes 1 to 3 that validate returns, so it needs
			// at least four entries.
			nameValidationTipLabel.text = validationMessages[validationResult];
			NGUITools.SetActive(nameValidationTip, true);
		}
	}

	/// <summary>
	/// Returns 0 when the name is valid, 1 when it is empty, 2 when it is longer than 16
	/// characters, and 3 when it contains any listed symbol: "Bob!" gives 3.
	/// </summary>
	public static int validate (string text)
	{
		if (text.Length <= 0)
		{
			return 1; // Length should be at least one letter
		}
		
		if (text.Length > 16)
		{
			return 2; // Length is too long
		}
		
		string dissallowedSymbols = "@#$%&/\\\"'`~!;%^:;*()[]{}|";
		int i = dissallowedSymbols.Length;
		while (i-- > 0)
		{
			if (text.Contains(dissallowedSymbols[i].ToString()))
				return 3; // Contains invalid symbols
		}
		
		return 0; // Valdated
	}
}
