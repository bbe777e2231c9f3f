/*
 * A full neighbor-quest tip showing an icon, description, live statistic, money prize and optional
 * crystals. Setting model unsubscribes the previous quest's onDataUpdated and calls Init. Init can
 * run many times, from the setter and from _UpdateView, and each run rewrites every label and
 * re-subscribes DataUpdateHandler. That handler keeps the statistic label current between
 * refreshes.
 */
using UnityEngine;
using Service;

// ==================================================================================== //
public class NeighborQuestTips : GOTips
{
	public UISprite		spriteIcon;
	public UILabel		labelDescription;
	public UILabel		labelStatistic;
	public UILabel		labelMoneyPrize;
	public UILabel		labelCrystalsPrize;

	public UIMoneyCrystalsSwitcher swPrize;

	private NeighborQuestDataModel _model;
	// ------------------------------------------------------------------------------------ //
	/// <summary />
	public override GODataModel model
	{
		get
		{
			return _model;
		}
		set
		{
			// The old quest is unsubscribed first, so it stops writing into this tip's label after
			// the switch.
			if (_model != null)
			{
				_model.questItem.quest.onDataUpdated -= DataUpdateHandler;
			}
			_model = value as NeighborQuestDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
	public override void Init()
	{
		base.Init();
		
		BaseQuest quest = _model.questItem.quest;
		string description = quest.data.description;
		
		FruitSettingsManager fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;
		if (fruitSettingsManager != null)
		{
			{
				Service.ProductTypes productType = quest.data.productType;
				// Non-simple products use the product's recipe icon, and simple fruit uses the
				// icon of the first component.
				if (productType != Service.ProductTypes.SimpleFruit)
				{
					ProductSettings productSettings = fruitSettingsManager.GetSettings(productType);
					if (productSettings != null)
					{
						spriteIcon.atlas = spriteIcon.atlas = productSettings.recipeSettings.atlas;
						spriteIcon.spriteName = spriteIcon.spriteName = productSettings.recipeSettings.spriteName;
						spriteIcon.MakePixelPerfect();
					}
				}
				else
				{
					// Random quests read randomQuestProductComponents, and index 0 must exist.
					ProductComponent[] productComponents = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
					FruitSettings fruitSettings = fruitSettingsManager.GetSettings(productComponents[0].componentType);
					if (fruitSettings != null)
					{
						spriteIcon.atlas = fruitSettings.recipeSettings.atlas;
						spriteIcon.spriteName = fruitSettings.recipeSettings.spriteName;
						spriteIcon.MakePixelPerfect();
					
						// For a random quest, a non-empty rndQuestTipsDescription from the fruit
						// settings replaces the quest's own description.
						if (quest.data.randomQuest && !string.IsNullOrEmpty(fruitSettings.rndQuestTipsDescription))
						{
							description = fruitSettings.rndQuestTipsDescription;
						}
					}
				}
			}
		}

		labelStatistic.text = quest.statistic;
		labelDescription.text = description;
		// Only Money prizes are counted; see _GetMoneyPrize.
		labelMoneyPrize.text = _GetMoneyPrize(quest).ToString();
		
		if (quest.data.giveStars)
		{
			labelCrystalsPrize.text = quest.data.starsCount.ToString();
			swPrize.ActivateMoneyAndCrystals();
		}
		else
		{
			swPrize.ActivateMoney();
		}
		
		// ----------------------------------
		quest.onDataUpdated -= DataUpdateHandler;
		quest.onDataUpdated += DataUpdateHandler;
	}
	// ------------------------------------------------------------------------------------ //
	public override void HideTips()
	{
		base.HideTips();
		
		// Unlike ShowTips and HideTips in the short tip, this assumes a model has been set.
		_model.update = false;
	}
	// ------------------------------------------------------------------------------------ //
	public override void ShowTips()
	{
		modified = true;
		
		base.ShowTips();
		
		if (_model.questItem.quest.data.limitedTime)
		{
			_model.update = true;
		}
	}
	// ------------------------------------------------------------------------------------ //
	protected override void _UpdateView()
	{
		base._UpdateView();
		// Each refresh reruns the full Init.
		Init();
	}

	// ==================================================================================== //	
	private float _GetMoneyPrize(BaseQuest quest)
	{
		// Sums Money-type prizes only: each goes through customer.GetMoneyPrize when the quest has
		// a customer, otherwise its raw amount is added.
		float result = 0;
		QuestCustomer customer = quest.questCustomer;

		if (customer != null)
		{
			foreach (Prize prize in quest.data.prizes)
			{
				if (prize.prizeCurrencyType == Service.CurrencyTypes.Money)
				{
					result += customer.GetMoneyPrize(prize, quest);
				}
			}
		}
		else
		{
			foreach (Prize prize in quest.data.prizes)
			{
				if (prize.prizeCurrencyType == Service.CurrencyTypes.Money)
				{
					result += prize.amount;
				}
			}
		}

		return result;
	}
	// ------------------------------------------------------------------------------------ //
	private void DataUpdateHandler(BaseQuest quest)
	{
		labelStatistic.text = quest.statistic;
	}
	// ------------------------------------------------------------------------------------ //
	private void OnTimeChanged(float newTime)
	{
		labelCrystalsPrize.text = GuiManager.timeToString2(newTime);
	}
}
