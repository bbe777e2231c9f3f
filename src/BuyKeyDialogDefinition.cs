/*
 * Builds a dialog definition that either offers to buy a quest key for a price in a given currency
 * or tells the player to finish a quest first. Awake runs first: it stores the quest title, finds
 * or adds a BaseLocalizer, sets the layout and the buy-question text, and with useDefaultSettings
 * builds both button sets. SetupBuyKeyQuestion and SetupCompleteQuestStatement then switch the
 * text, dialog type and buttons between the two modes. Both need the localizer, so they work only
 * after Awake has run.
 */
using UnityEngine;

// ==================================================================================== //
public class BuyKeyDialogDefinition : DialogDefinition
{
	public float price;
	public QuestDescriptor questDescriptor;
	/// <summary>
	/// Format template: {0} receives price and {1} receives the currency's special code from
	/// SpecialSymbols.
	/// </summary>
	public string buyQuestion = "Buy key for {0}{1}?";

	public ButtonDefinition[]		completeQuestStatementButtons;
	public Service.CurrencyTypes	currencyType;

	/// <summary>
	/// Format template whose {0} receives the translated quest title.
	/// </summary>
	public string				completeQuestStatement = "Complete quest {0} to get key.";
	private ButtonDefinition[]	_buyQuestionButtons;
	
	/// <summary>
	/// Set in Awake from questDescriptor, or "Empty" when no descriptor is assigned, and translated
	/// again each time the statement is built.
	/// </summary>
	private string _questTitle;
	private BaseLocalizer _localizer;
	// ==================================================================================== //
	public void SetupCompleteQuestStatement()
	{
		dialogType = DialogType.Ok_Dialog;
		buttons = completeQuestStatementButtons;
		
		string localizedQuestion = _localizer.Translate(completeQuestStatement);

		// If the translation has no {0}, the untranslated template is formatted instead, so the
		// quest title still shows.
		if (localizedQuestion.Contains("{0}"))
		{
			text = string.Format(localizedQuestion, _localizer.Translate(_questTitle));
		}
		else
		{
			text = string.Format(completeQuestStatement, _localizer.Translate(_questTitle));
		}
	}
	// ------------------------------------------------ //
	public void SetupBuyKeyQuestion()
	{
		dialogType = DialogType.Ok_Cancel_Dialog;
		buttons = _buyQuestionButtons;
		
		string localizedQuestion = _localizer.Translate(buyQuestion);

		// The translated text is used only when it has {0}, and the currency code is added only
		// when it also has {1}. If only {1} is present, the untranslated template gets both
		// arguments, and with neither it gets just price. For example, a translation "Buy for
		// {0}{1}?" with price 5 yields "Buy for 5" followed by the currency code and "?".
		if (localizedQuestion.Contains("{0}"))
		{
			if (localizedQuestion.Contains("{1}"))
			{
				text = string.Format(localizedQuestion, price, SpecialSymbols.instanse.GetSpecialCode(currencyType));
			}
			else
			{
				text = string.Format(localizedQuestion, price);
			}
		}
		else if (localizedQuestion.Contains("{1}"))
		{
			text = string.Format(buyQuestion, price, SpecialSymbols.instanse.GetSpecialCode(currencyType));
		}
		else
		{
			text = string.Format(buyQuestion, price);
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void Awake()
	{
		if (questDescriptor != null)
		{
			_questTitle = questDescriptor.data.title;
		}
		else
		{
			_questTitle = "Empty";
		}
		
		_localizer = GetComponent<BaseLocalizer>();
		if (_localizer == null)
		{
			_localizer = gameObject.AddComponent<BaseLocalizer>();
		}
		
		dialogPosition.z = -10;
		dialogBackgroundScale.x = 387;
		dialogBackgroundScale.y = 156;
		dialogBackgroundSpriteName = "YesNoBack";
		
		// Uses the same placeholder choice as SetupBuyKeyQuestion, but in the {1} cases text stays
		// as it was when SpecialSymbols.instanse is null.
		string localizedQuestion = _localizer.Translate(buyQuestion);

		if (localizedQuestion.Contains("{0}"))
		{
			if (localizedQuestion.Contains("{1}"))
			{
				if (SpecialSymbols.instanse != null)
				{
					text = string.Format(localizedQuestion, price, SpecialSymbols.instanse.GetSpecialCode(currencyType));
				}
			}
			else
			{
				text = string.Format(localizedQuestion, price);
			}
		}
		else if (localizedQuestion.Contains("{1}"))
		{
			if (SpecialSymbols.instanse != null)
			{
				text = string.Format(buyQuestion, price, SpecialSymbols.instanse.GetSpecialCode(currencyType));
			}
		}
		else
		{
			text = string.Format(buyQuestion, price);
		}
		
		textScale.x = textScale.y = 32;

		dialogType = DialogType.Ok_Cancel_Dialog;
		
		// With default settings off, the buttons and completeQuestStatementButtons keep their
		// assigned values, and _buyQuestionButtons is never filled.
		if (!useDefaultSettings) return;
		
		buttons = new ButtonDefinition[2];
		buttons[0] = new ButtonDefinition();
		buttons[1] = new ButtonDefinition();
		
		buttons[0].type = ButtonTypes.Ok;
		buttons[0].position.x = 64;
		buttons[0].position.y = -91;
		buttons[0].text = "Ok";
		buttons[0].textPosition = new Vector3(1, 3, -2);
		buttons[0].textScale.x = buttons[0].textScale.y = 32;
		
		buttons[1].type = ButtonTypes.Cancel;
		buttons[1].position.x = 235;
		buttons[1].position.y = -91;
		buttons[1].text = "Cancel";
		buttons[1].textPosition = new Vector3(1, 3, -2);
		buttons[1].textScale.x = buttons[1].textScale.y = 32;
		
		// Keeps the two-button set so that SetupBuyKeyQuestion can restore it after
		// SetupCompleteQuestStatement has replaced buttons.
		_buyQuestionButtons = buttons;
		
		// The single Ok button for the statement mode sits at x 150, between the Ok (64) and
		// Cancel (235) positions of the question mode.
		completeQuestStatementButtons = new ButtonDefinition[1];
		completeQuestStatementButtons[0] = new ButtonDefinition();
		completeQuestStatementButtons[0].type = ButtonTypes.Ok;
		completeQuestStatementButtons[0].position.x = 150;
		completeQuestStatementButtons[0].position.y = -91;
		completeQuestStatementButtons[0].text = "Ok";
		completeQuestStatementButtons[0].textScale.x = completeQuestStatementButtons[0].textScale.y = 32;
	}
}
