/*
 * A compact neighbor-quest tip showing an icon, the completion count, the money prize and, if
 * given, a crystal prize. Setting model casts it and calls Init, which calls base Init and then
 * Init(quest). Without crystals, the content box is shifted and the background grows by the same
 * offset from a base scale captured once. ShowTips and HideTips switch the model's update flag for
 * limited-time quests.
 */
using UnityEngine;
using Service;

// ==================================================================================== //
public class NeighborQuestShortTips : GOTips
{
	public UISprite	spriteIcon;
	public UILabel	labelStatistic;
	public UILabel	labelMoneyPrize;
	public UILabel	labelCrystalsPrize;

	public UIMoneyCrystalsSwitcher swPrize;

	public Transform	boxContent;
	public Vector3		contentPositionWithoutCrystals;

	private NeighborQuestDataModel _model;

	/// <summary>
	/// Zero means the base scale has not been captured yet.
	/// </summary>
	private Vector3 _baseBackgroundScale = Vector3.zero;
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
			// Any other model type leaves _model null, and Init runs on every assignment.
			_model = value as NeighborQuestDataModel;
			Init();
		}
	}
	// ------------------------------------------------------------------------------------ //
	private Vector3 baseBackgroundScale
	{
		get
		{
			// Captured on first read, before any resize, so later layouts add the offset to the
			// original scale instead of one already grown.
			if (Vector3Extensions.Compare(_baseBackgroundScale, Vector3.zero))
			{
				_baseBackgroundScale = spriteBackground.cachedTransform.localScale;
			}
			
			return _baseBackgroundScale;
		}
	}
	// ==================================================================================== //
	/// <summary />
	public void Init(BaseQuest quest)
	{
		string description = quest.data.description;

		FruitSettingsManager fruitSettingsManager = Service.GameService.instance.fruitSettingsManager;
		if (fruitSettingsManager != null)
		{
			{
				Service.ProductTypes productType = quest.data.productType;
				// Non-simple products take the product's recipe icon, and simple fruit takes the
				// icon of its first component.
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
					// Random quests read randomQuestProductComponents. Only index 0 is used, so
					// the chosen array must not be empty.
					ProductComponent[] productComponents = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
					FruitSettings fruitSettings = fruitSettingsManager.GetSettings(productComponents[0].componentType);
					if (fruitSettings != null)
					{
						spriteIcon.atlas = fruitSettings.recipeSettings.atlas;
						spriteIcon.spriteName = fruitSettings.recipeSettings.spriteName;
						spriteIcon.MakePixelPerfect();

						if (quest.data.randomQuest && !string.IsNullOrEmpty(fruitSettings.rndQuestTipsDescription))
						{
							description = fruitSettings.rndQuestTipsDescription;
						}
					}
				}
			}
		}
		
		// Shows the required completion count, not the live statistic.
		labelStatistic.text = quest.data.timesToComplete.ToString();
		labelMoneyPrize.text = _GetMoneyPrize(quest).ToString();
		
		// Restores the base background scale and content position, so a tip reused after a
		// no-crystal quest lays out correctly again.
		if (quest.data.giveStars)
		{
			labelCrystalsPrize.text = quest.data.starsCount.ToString();
			
			// resize back
			spriteBackground.cachedTransform.localScale = baseBackgroundScale;
			boxContent.localPosition = Vector3.zero;
			swPrize.ActivateMoneyAndCrystals();
		}
		else
		{
			// resize
			boxContent.localPosition = contentPositionWithoutCrystals;
			
			// The background grows by the content offset; for example, base (300,100,1) with
			// offset (0,-20,0) gives (300,80,1).
			spriteBackground.cachedTransform.localScale = baseBackgroundScale + contentPositionWithoutCrystals;
			
			swPrize.ActivateMoney();
		}
	}

	// ==================================================================================== //
	public override void Init()
	{
		base.Init();
		
		Init(_model.questItem.quest);
	}
	// ------------------------------------------------------------------------------------ //
	public override void HideTips()
	{
		base.HideTips();
		
		// The model may not be set yet, so the update flag is switched only when there is one.
		if (_model != null)
		{
			_model.update = false;
		}
	}
	// ------------------------------------------------------------------------------------ //
	public override void ShowTips()
	{
		modified = true;
		
		base.ShowTips();
		
		if (_model != null)
		{
			// Time updates run only for limited-time quests.
			if (_model.questItem.quest.data.limitedTime)
			{
				_model.update = true;
			}
		}
	}
	// ------------------------------------------------------------------------------------ //
	protected override void _UpdateView()
	{
		base._UpdateView();
	}

	// ==================================================================================== //	
	private float _GetMoneyPrize(BaseQuest quest)
	{
		// Adds up only Money-type prizes. With a quest customer, each amount passes through
		// customer.GetMoneyPrize; without one, the raw amounts are summed. For example, money
		// prizes of 100 and 50 plus a star prize give 150 with no customer.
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
		// Writes the formatted time into the crystal-prize label.
		labelCrystalsPrize.text = GuiManager.timeToString2(newTime);
	}
}
