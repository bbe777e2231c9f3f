/*
 * A tip offering to sell a quest's product at a sale price, with an optional countdown. Setting
 * model first detaches the time handler from the old model and then calls Init. Init resolves the
 * buy descriptor, fills the labels, and for limited-time quests sets the target time and
 * subscribes to onTimeChanged once. Confirm advances a started quest, unless product prizes would
 * not fit the prize carpet. Reject only hides the tip.
 */
using System.Collections.Generic;
using UnityEngine;
using Service;

// ==================================================================================== //
public class SaleQuestTips : GOTips
{
	public UISprite	spriteIcon;
	public UILabel	labelCount;
	public UILabel	labelDescription;
	public UILabel	labelQuestion;
	public UILabel	labelSalePrice;
	public UILabel	labelTime;
	
	private SaleQuestDataModel _model;
	
	/// <summary>
	/// Ensures the time handler is added only once; _RemoveHandlers clears the flag.
	/// </summary>
	private bool _handlersWereAdded;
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
			_RemoveHandlers();
			_model = value as SaleQuestDataModel;
			Init();
		}
	}
	// ==================================================================================== //
	/// <summary />
	public override void Init()
	{
		base.Init();
		
		BaseQuest quest = _model.questItem.quest;
		ProductBuyDescriptor pbd = null;
		// -1 means the descriptor index is not resolved yet. FindBuyDescriptor writes it back into
		// quest.data.pbdIndex, so later calls index productsToBuy directly.
		if (quest.data.pbdIndex == -1)
		{
			pbd= Service.ShopService.instance.priceManager.FindBuyDescriptor(quest.data.lot, out quest.data.pbdIndex);	
		}
		else
		{
			pbd = Service.ShopService.instance.priceManager.productsToBuy[quest.data.pbdIndex];
		}
		
		spriteIcon.atlas		= pbd.iconAtlas;
		spriteIcon.spriteName	= pbd.iconName;
		
		labelCount.text			= "x" + quest.data.lot.count;
		// The description is a format string: {0} receives timesToComplete and {1} the product
		// name.
		labelDescription.text	= string.Format(quest.data.description, quest.data.timesToComplete, pbd.name);
		labelQuestion.text		= _model.question;
		labelSalePrice.text		= quest.data.salePrice + "?";

		// ------------------
		if (quest.data.limitedTime)
		{
			// The target time is now plus dueTime, while the label shows dueTime minus the quest
			// timer; for example, 3600 minus 600 shows 3000 seconds formatted.
			_model.targetTime = Service.GameService.instance.currentTime + quest.data.dueTime;
			labelTime.text = GuiManager.timeToString2(quest.data.dueTime - quest.timer);
			_AddHandlers();
		}
		else
		{
			// Quests without a time limit show an empty time label.
			labelTime.text = string.Empty;
		}
	}
	// ------------------------------------------------------------------------------------ //
	public override void HideTips()
	{
		base.HideTips();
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
	// ==================================================================================== //
	private void _AddHandlers()
	{
		if (_handlersWereAdded) return;
		
		_handlersWereAdded = true;
		if (_model != null) _model.onTimeChanged += OnTimeChanged;
	}
	// ------------------------------------------------ //
	private void _RemoveHandlers()
	{
		if (!_handlersWereAdded) return;
		
		_handlersWereAdded = false;
		if (_model != null) _model.onTimeChanged -= OnTimeChanged;
	}
	// ------------------------------------------------------------------------------------ //
	protected override void _UpdateView()
	{
		base._UpdateView();
		// Each refresh reruns Init, and the _handlersWereAdded guard keeps the time handler from
		// being added twice.
		Init();
	}
	// ------------------------------------------------------------------------------------ //
	private void OnTimeChanged(float newTime)
	{
		labelTime.text = GuiManager.timeToString2(newTime);
	}
	// ------------------------------------------------------------------------------------ //
	private void Confirm()
	{
		// Acts only on a Started quest. When a prize is given, the product-type prizes are counted
		// first.
		if (_model.questItem.quest.state == QuestStates.Started)
		{
			List<Prize> prizes = _model.questItem.quest.data.prizes;
			
			if (_model.questItem.quest.data.givePrize)
			{
				int productsPrizeCount = 0;
				foreach (Prize prize in prizes)
				{
					if (prize.prizeType == PrizeTypes.Product) productsPrizeCount++;
				}
				
				// If the carpet has fewer free slots than product prizes (for example 2 prizes and
				// 1 slot), its info tips are shown and the quest is left untouched.
				if (productsPrizeCount != 0 && Service.GameService.instance.prizeCarpet.freeSlotsCount < productsPrizeCount)
				{
					Service.GameService.instance.prizeCarpet.ShowInfoTips();
					return;
				}
			}
			
			// The quest is advanced, and if it reaches PrepareToComplete, the tip hides and
			// countdown updates stop.
			_model.questItem.quest.OnGameEvent(null);

			if (_model.questItem.quest.state == QuestStates.PrepareToComplete)
			{
				HideTips();
				_model.update = false;
			}
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void Reject()
	{
		if (_model.questItem.quest.state == QuestStates.Started)
		{
			HideTips();
		}
	}
	// ------------------------------------------------------------------------------------ //
	private void OnDestroy()
	{
		// Detaching on destroy means the model no longer calls into a destroyed tip.
		_RemoveHandlers();
	}
}
