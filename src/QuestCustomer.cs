/*
 * Decides when quests appear for one customer and what happens when they end. Each frame _Update
 * reads the game clock. Once updateTimeInterval has passed since the last pass, or right after a
 * quest finished, _ProcessQuestSettings walks questSettings: it advances each entry's appear timer
 * and checks its condition, renderer capacity, constraints and duplicates before _StartQuest hands
 * it to the quest manager. Started quests receive this customer's handlers and the renderers'
 * handlers. Completion pays prizes and counts toward the all-completed or failed events, and
 * finishing detaches handlers and lowers _questCounter. Setup runs either from ComponentStageInit
 * or, when ContextService.dev is true, from _Awake, _Start and the quest manager's registration
 * event.
 */
using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("Quests/Customers/BaseQuestCustomer")]
public class QuestCustomer : EventDispatcher
{
	#region vars

	public delegate void StartQuestHandler(BaseQuest quest);
	private event StartQuestHandler _onStartQuest;

	public delegate void RestartQuestHandler(BaseQuest quest);
	private event RestartQuestHandler _onRestartQuest;

	public delegate void FinishQuestHandler(BaseQuest quest);
	private event FinishQuestHandler _onFinishQuest;

	public delegate void AllQuestsCompletedHandler();
	private event AllQuestsCompletedHandler _onAllQuestsCompleted;

	public delegate void QuestsFailedHandler();
	private event QuestsFailedHandler _onQuestsFailed;

	/// <summary>
	/// Assigning replaces every subscriber at once; using += on the property reads the delegate,
	/// combines it and writes it back.
	/// </summary>
	public StartQuestHandler onStartQuest
	{
		get
		{
			return _onStartQuest;
		}
		set
		{
			_onStartQuest = value;
		}
	}
	public RestartQuestHandler onRestartQuest
	{
		get
		{
			return _onRestartQuest;
		}
		set
		{
			_onRestartQuest = value;
		}
	}	
	public FinishQuestHandler onFinishQuest
	{
		get
		{
			return _onFinishQuest;
		}
		set
		{
			_onFinishQuest = value;
		}
	}
	public AllQuestsCompletedHandler onAllQuestsCompleted
	{
		get
		{
			return _onAllQuestsCompleted;
		}
		set
		{
			_onAllQuestsCompleted = value;
		}
	}
	public QuestsFailedHandler onQuestsFailed
	{
		get
		{
			return _onQuestsFailed;
		}
		set
		{
			_onQuestsFailed = value;
		}
	}
	
	/// <summary>
	/// None is replaced during init by _InitCustomerType. Only Base customers restart quests, keep
	/// _cachedQuests, register as QuestsService.baseQuestCustomer and report the level complete.
	/// </summary>
	public QuestCustomerTypes _questCustomerType;
	/// <summary>
	/// Used as updateTimeInterval from init until the first quest starts; OnStartQuest then
	/// restores the inspector value kept in _baseUpdateTimeInterval.
	/// </summary>
	public float startUpdateTimeInterval;

	/// <summary>
	/// Passed to questManager.IsQuestAdded when deciding whether a quest would duplicate one
	/// already running.
	/// </summary>
	public List<QuestCustomerTypes> ignoreDublicates;
	
	/// <summary>
	/// Per-fruit multipliers for auto money prizes; null means every fruit scales by 1.
	/// </summary>
	public MoneyPrizeScale[] moneyPrizeScales = null;
	
	public QuestSettings[] questSettings = null;

	public List<QuestDescriptor> _questDescriptors = null;
	public List<QuestDescriptor> questDescriptors
	{
		get
		{
			if (_questDescriptors == null)
			{
				_questDescriptors = new List<QuestDescriptor>();
			}
			return _questDescriptors;
		}
	}

	/// <summary>
	/// Holds the inspector updateTimeInterval while the start interval is in effect.
	/// </summary>
	protected float _baseUpdateTimeInterval = 0;
	/// <summary>
	/// Set by RestartQuest; while true, _ProcessQuestSettings does nothing until OnStartQuest
	/// clears it.
	/// </summary>
	protected bool _baseQuestRestarting = false;
	/// <summary>
	/// Copy of GameService.currentTime taken each frame; used for addedTime stamps and interval
	/// timing.
	/// </summary>
	protected float _timer = 0f;
	/// <summary>
	/// Settings index to base quest instance. It exists only for Base customers and lets
	/// NextBaseQuest reuse a quest through RestartQuest.
	/// </summary>
	protected Dictionary<int, BaseQuest> _cachedQuests = null;

	/// <summary>
	/// Quest uid to quest for quests this customer started that have not finished yet; entries
	/// leave in OnFinishQuest.
	/// </summary>
	protected Dictionary<int, BaseQuest> _addedQuests = new Dictionary<int, BaseQuest>();
	protected bool _allQuestsAdded = false;
	/// <summary>
	/// These counters feed the all-completed and failed checks; only Reset zeroes them.
	/// </summary>
	private int _completedQuestsCounter = 0;
	private int _timeoutQuestsCounter = 0;
	private int _inboxTimeoutQuestsCounter = 0;

	/// <summary>
	/// Live quest count compared against questLimit: raised by _AddQuest and RestartQuest, lowered
	/// by OnFinishQuest.
	/// </summary>
	protected int _questCounter = 0;

	/// <summary>
	/// Timer value at the end of the last processing pass; _UpdateInterval measures from here.
	/// </summary>
	protected float _updateStartTime = 0;
	#endregion

	#region prop

	/// <summary>
	/// Stamped on every quest this customer starts and passed to each QuestSettings.Init; -1 until
	/// set.
	/// </summary>
	public int _uid = -1;
	public int uid { get { return _uid; } }
	
	public int questCounter { get { return _questCounter; } }

	/// <summary>
	/// Time since the last pass, recomputed by _UpdateInterval and added to appear timers as the
	/// step.
	/// </summary>
	protected float _updateTimeIntervalCounter = 1f;
	public float updateTimeInterval = 1f;
	
	protected int _skippedQuestSettings = 0;
	
	/// <summary>
	/// -1 means no limit. With 2, a third quest waits until OnFinishQuest lowers _questCounter.
	/// </summary>
	public int questLimit = 2;
	
	public QuestRendererTypes questRendererType = QuestRendererTypes.None;

	private QuestRenderer _cachedQuestRenderer = null;
	/// <summary>
	/// Resolved from the quest manager on first read; a null result is looked up again on every
	/// later read.
	/// </summary>
	public QuestRenderer questRenderer
	{
		get
		{
			if (_cachedQuestRenderer == null)
			{
				Service.GameService.instance.questManager.GetQuestRenderer(questRendererType, out _cachedQuestRenderer);
			}
			return _cachedQuestRenderer;
		}
	}
	
	public QuestRendererTypes additionalQuestRendererType = QuestRendererTypes.None;
	private QuestRenderer _cachedAdditionalQuestRenderer = null;
	public QuestRenderer additionalQuestRenderer
	{
		get
		{
			if (_cachedAdditionalQuestRenderer == null)
			{
				Service.GameService.instance.questManager.GetQuestRenderer(additionalQuestRendererType, out _cachedAdditionalQuestRenderer);
			}
			return _cachedAdditionalQuestRenderer;
		}
	}

	protected Dictionary<Service.FruitTypes, MoneyPrizeScale> _cachedMoneyPrizeScales = null;
	/// <summary>
	/// Write-only: true drops the fruit-to-scale cache so _MoneyPrizeScale rebuilds it from
	/// moneyPrizeScales; false has no effect.
	/// </summary>
	public bool resetCachedMoneyPrizeScales
	{
		set
		{
			if (value)
			{
				_cachedMoneyPrizeScales = null;
			}
		}
	}

	/// <summary>
	/// -1 until a base quest starts; NextBaseQuest moves on to the index after it.
	/// </summary>
	protected int _lastBaseQuestSettingsIndex = -1;

	/// <summary>
	/// Returns the first index that is unfinished or broken; if all are finished, the last index (3
	/// finished settings give 2). Zero settings give -1.
	/// </summary>
	public virtual int lastNotCompletedQuestIndex
	{
		get
		{
			for (int i=0; i < this.questSettings.Length; i++)
			{
				QuestSettings settings = this.questSettings[i];
				if (!settings.finished||settings.breaked)
				{
					return i;
				}
			}
			return this.questSettings.Length-1;
		}
	}

	/// <summary>
	/// Set when a quest finishes so the next _Update processes settings at once instead of waiting
	/// out the interval.
	/// </summary>
	protected bool _finished = false;
	
	private BaseQuest _lastCompletedBaseQuest = null;
	public BaseQuest lastCompletedBaseQuest
	{
		get
		{
			return _lastCompletedBaseQuest;
		}
	}

	private bool _handlersWereAdded = false;
	
	/// <summary>
	/// Sums star counts over all descriptors in questSettings; each read marks the descriptors it
	/// visits.
	/// </summary>
	public virtual int maxStars
	{
		get
		{
			return _GetStarsFromSettings(this.questSettings);
		}
	}

	#endregion

	/// <summary>
	/// Does nothing until a base quest has started or when the last one was the final settings
	/// entry. Otherwise it restarts the cached quest for the next index or starts a new one; for
	/// example, last 1 of 4 gives index 2.
	/// </summary>
	public void NextBaseQuest()
	{
		int settingsIndex = -1;
		BaseQuest alreadyAdded = null;

		if (_lastBaseQuestSettingsIndex != -1 && _lastBaseQuestSettingsIndex + 1 < this.questSettings.Length)
		{
			settingsIndex = _lastBaseQuestSettingsIndex + 1;
		}
		if (settingsIndex != -1)
		{
			if (_cachedQuests.TryGetValue(settingsIndex, out alreadyAdded))
			{
				this.RestartQuest(alreadyAdded);
			}
			else
			{
				this._StartQuest(this.questSettings[settingsIndex], settingsIndex);
			}
		}
	}

	/// <summary>
	/// Restarts the current quest. Breaks the all added quests. 
	/// </summary>
	public void RestartQuest(BaseQuest quest)
	{
		// Only Base customers restart; other types return without changes.
		if (this._questCustomerType != QuestCustomerTypes.Base )
		{
			return;
		}
		if (this._onRestartQuest != null)
		{
			// Listeners are told before the running quests are broken.
			this._onRestartQuest.Invoke(quest);
		}
		// Every quest still in _addedQuests is broken first. Dictionary.Add below throws if
		// quest.uid is still present, so the quest must already have finished.
		this.BreakAllAddedQuests();
		quest.questCustomerUid = _uid;
		// Settings are reset and then marked added with the current time and a zero appear
		// counter, as _StartQuest does for new quests.
		quest.questSettings.Reset();
		quest.questSettings.added = true;
		quest.questSettings.addedTime = _timer;
		quest.questSettings.appearTimeCounter = 0;
		this._lastBaseQuestSettingsIndex = quest.settingsIndex;
		this._questCounter++;
		quest.Reset();

		this._QuestHandlers(quest, true);
		this._addedQuests.Add(quest.uid, quest);
		
		// Claims a renderer slot for the restarted quest.
		this.questRenderer.freeQuestSlots--;

		Service.GameService.instance.questManager.ReaddQuest(quest, true, this._questCustomerType);
		// Stops settings processing until the quest reports that it has started.
		this._baseQuestRestarting = true;
	}

	/// <summary>
	/// ¬сем активным квестам, добавленным контроллером делает Break();
	/// </summary>
	public void BreakAllAddedQuests()
	{
		foreach (BaseQuest quest in _addedQuests.Values)
		{
			quest.Break();
		}
	}

	/// <summary>
	/// Auto prizes for PutFruit action quests are priced from basket sell prices; every other prize
	/// pays its fixed amount. For example, 3 fruit at price 2.5 with scale 1.5 and customer scale 1
	/// give 11.25; with timesToComplete 2 that is 22.5, rounded up to 23.
	/// </summary>
	public float GetMoneyPrize(Prize prize, BaseQuest quest)
	{
		float price = 0; 

		if ((quest.data.questType == QuestTypes.Action && quest.data.action.actionType == Service.ActionTypes.PutFruit) && prize.auto)
		{
			foreach (ProductComponent productComponent in quest.data.productComponents)
			{
				float prizeScale = 0f;
                // Any is priced and scaled as General.
                Service.FruitTypes fruit = productComponent.componentType == Service.FruitTypes.Any ? Service.FruitTypes.General : productComponent.componentType;
				ProductSellDescriptor sellDescriptor = Service.ShopService.instance.priceManager.FindSellDescriptor(Service.ToolTypes.Basket, fruit);
				// A component with no sell descriptor adds nothing to the price.
				if (sellDescriptor != null)
				{
					if (quest.data.limitedTime)
						prizeScale = sellDescriptor.prizeTimeLimitedScale;
					else 
						prizeScale = sellDescriptor.prizeScale;
					
					price += prizeScale * 
						     sellDescriptor.price * 
						     productComponent.count * 
						     _MoneyPrizeScale(fruit, quest);
				}
			}
			// Rounded up once, after the total is multiplied by the completion count.
			price = Mathf.Ceil(price * quest.data.timesToComplete);
		}
		else
		{
			price = prize.amount;
		}
		return price;
	}
	
	protected int _GetStarsFromSettings(QuestSettings[] settings)
	{
		int stars = 0;
		if (settings == null) { return 0; }
		foreach (QuestSettings setting in settings)
		{
			if (setting.questDescriptor != null)
			{
			    stars += _GetStarsFromDescriptor(setting.questDescriptor);
			}
		}
		return stars;
	}
	
	/// <summary>
	/// The check flag marks a descriptor as visited, so one reached from several settings or
	/// children counts once and cycles end. The flag is not cleared here, so marked descriptors add
	/// 0 to later sums.
	/// </summary>
	protected int _GetStarsFromDescriptor(QuestDescriptor descriptor)
	{
		int stars = 0;
		if (descriptor == null || descriptor.check) { return 0; }
		descriptor.check = true;
		
		if (descriptor.data.giveStars)
		{
			stars += descriptor.data.starsCount;
		}
		
		if (descriptor.childQuests != null)
		{
			foreach (QuestDescriptor childDescriptor in descriptor.childQuests)
			{
				stars += _GetStarsFromDescriptor(childDescriptor);
			}
		}
		return stars;
	}
	
	/// <summary>
	/// Clears the completion and failure counters and the all-added flag.
	/// </summary>
	private void Reset()
	{
		_completedQuestsCounter = 0;
		_timeoutQuestsCounter = 0;
		_inboxTimeoutQuestsCounter = 0;
		this._allQuestsAdded = false;
	}

	/// <summary>
	/// Publishes the base quest total and completed count; Random and Trigger customers override it
	/// with an empty body.
	/// </summary>
	protected virtual void Statistic()
	{
		Service.QuestsService.instance.baseQuestCount = this.questSettings.Length;
		Service.QuestsService.instance.executedBaseQuest = this._completedQuestsCounter;
	}

	#region init

	protected virtual void _InitCustomerType()
	{
	    if (this._questCustomerType == QuestCustomerTypes.None)
	    {
			this._questCustomerType = QuestCustomerTypes.Base;
	    }
	}
	
	/// <summary>
	/// Adds this customer's maxStars to the level total; both _Start and ComponentStageInit call
	/// it.
	/// </summary>
	protected void _InitStars()
	{
		QuestManager questManager = Service.GameService.instance.questManager;
		questManager.levelMaxStars += this.maxStars;
	}
	
	/// <summary>
	/// Fills in default renderer and customer types (Base also gets the panel renderer), registers
	/// a Base customer with QuestsService, then indexes descriptors by list position and settings
	/// by customer uid and position.
	/// </summary>
	protected virtual void _Init()
	{
	    if (this.questRendererType == QuestRendererTypes.None)
	    {
		    this.questRendererType = QuestRendererTypes.BaseQuestRenderer;
	    }
	    if (this._questCustomerType == QuestCustomerTypes.None)
	    {
		    this._questCustomerType = QuestCustomerTypes.Base;
		}
		if (this._questCustomerType == QuestCustomerTypes.Base && this.additionalQuestRendererType == QuestRendererTypes.None)
		{
		    this.additionalQuestRendererType = QuestRendererTypes.BasePanelQuestRenderer;
		}

		// Starting at a full interval lets the first pass count as due.
		this._updateTimeIntervalCounter = this.updateTimeInterval;
		
		if (this._questCustomerType == QuestCustomerTypes.Base)
		{
		    Service.QuestsService.instance.baseQuestCustomer = this;
		}

		this._InitQuestDescriptors(_questDescriptors);
		this._InitQuestSettings(questSettings);
	}

	private void _InitQuestDescriptors(List<QuestDescriptor> descriptors)
	{
		for (int i = 0, max = descriptors.Count; i < max; i++)
		{
			descriptors[i].Init(i);
		}
	}
	
	private void _InitQuestSettings(QuestSettings[] settings)
	{
		if (settings == null) return;
		
		for (int i = 0, max = settings.Length; i < max; i++)
		{
			settings[i].Init(uid, i);
		}
	}
	
	/// <summary>
	/// Subscribes or unsubscribes the same five quest events, then forwards the same choice to both
	/// renderers if they resolve.
	/// </summary>
	protected virtual void _QuestHandlers(BaseQuest quest, bool addHandlers)
	{
	    if (addHandlers)
	    {
		    quest.onCompleteQuest += this.OnCompleteQuest;
			quest.onTimeoutQuest += this.OnTimeoutQuest;
			quest.onInboxTimeoutQuest += this.OnTimeoutInboxQuest;
			quest.onFinishedQuest += this.OnFinishQuest;
			quest.onStartQuest += this.OnStartQuest; 
	    }
	    else
	    {
			quest.onCompleteQuest -= this.OnCompleteQuest;
			quest.onTimeoutQuest -= this.OnTimeoutQuest;
			quest.onInboxTimeoutQuest -= this.OnTimeoutInboxQuest;
			quest.onFinishedQuest -= this.OnFinishQuest;
			quest.onStartQuest -= this.OnStartQuest; 
	    }
	    if (this.questRenderer != null)
	    {
		    this.questRenderer.QuestHandlers(quest, addHandlers);
		}
		if (this.additionalQuestRenderer != null)
		{
		    this.additionalQuestRenderer.QuestHandlers(quest, addHandlers);
		}
	}
	
	#endregion

	#region update
	
	/// <summary>
	/// Example: start 10, interval 1. At timer 10.4 the counter is 0.4 and the result is false; at
	/// 11.2 it is 1.2, true, and 1.2 becomes the step.
	/// </summary>
	protected bool _UpdateInterval()
	{
		this._updateTimeIntervalCounter = this._timer - this._updateStartTime;
		if (this._updateTimeIntervalCounter < this.updateTimeInterval) return false;
		return true;
	}

	/// <summary>
	/// Skipped entirely while a base quest is restarting. Returning early at the limit also skips
	/// the all-added update at the end.
	/// </summary>
	protected virtual void _ProcessQuestSettings(float updateTimeIntervalCounter)
	{
	    if (this._baseQuestRestarting) return;

		if (this.questSettings.Length == 0) return;
		int addedQuestSettingsCounter = 0;
		int index = -1;
		_skippedQuestSettings = 0;
		foreach (QuestSettings settings in this.questSettings)
		{
		    if (questLimit != -1 && this._questCounter >= questLimit) return;
		    index++;
		    // Entries already added only count toward all-added.
		    if (settings.added) 
		    { 
			    addedQuestSettingsCounter++; 
			    continue; 
			}
		    bool eval = true;
		    // With appearFromPrevious and no condition, the entry never appears here. With a
		    // condition, the condition is checked when the counter is 0 or counter plus step
		    // reaches appearTime; true keeps counting and false resets it. Example: appearTime 3,
		    // step 1: 0 checks and becomes 1, 1 becomes 2 unchecked, 2 checks and becomes 3, and
		    // the quest starts.
		    if (settings.appearFromPrevious)
		    {
				if (settings.condition != null)
				{
				    if (settings.appearTimeCounter == 0 || (settings.appearTimeCounter + updateTimeIntervalCounter >= settings.appearTime))
				    {
						if (settings.condition.Eval())
						{
						    settings.appearTimeCounter += updateTimeIntervalCounter;
						    eval = true;
						}
						else
						{
						    settings.appearTimeCounter = 0;
						    eval = false;
						}
				    }
				    else
				    {
				    settings.appearTimeCounter += updateTimeIntervalCounter;
				    }
				}
				else
				{
					continue;
				}
		    }
		    else
		    {
			// Entries without a previous-quest dependency just accumulate time.
			settings.appearTimeCounter += updateTimeIntervalCounter;
		    }
		    // InitRandom runs before the duplicate check, so the check sees the freshly randomized
		    // data.
		    if (settings.appearTimeCounter >= settings.appearTime)
		    {
				if (!eval) continue;
				if (!_CheckRenderer()) continue;
				if (!_Constraints(settings)) continue;

				settings.questDescriptor.data.InitRandom();
				if (!_CheckDublicates(settings))
				{
				    _skippedQuestSettings++;
				    continue;
				}
				_StartQuest(settings, index);
		    }
		}
		// True only when every entry was already added at the start of this pass.
		if (addedQuestSettingsCounter == this.questSettings.Length)
		{
		    _allQuestsAdded = true;
		}
	}

	#endregion

	#region inner methods
	protected bool _CheckRenderer()
	{
	    // The trigger renderer needs no free-slot check.
	    if (questRendererType == QuestRendererTypes.TriggerQuestRenderer) { return true; }
	    if (questRenderer != null && questRenderer.CanRender()) { return true; }
	    return false;
	}
	
	protected bool _Constraints(QuestSettings settings)
	{
	    if (settings.questDescriptor.data.checkConstraints && !_CheckConstraints(settings)) { return false; }
		return true;
	}
	
	protected bool _CheckDublicates(QuestSettings settings)
	{
		// True when the quest manager holds no matching quest.
		return !Service.GameService.instance.questManager.IsQuestAdded(settings.questDescriptor.data, ignoreDublicates);
	}
	
	/// <summary>
	/// Order matters: claim a slot, mark the settings, add through the manager, fetch the quest by
	/// uid, stamp customer uid and index, cache base quests, attach handlers, then record it as
	/// added.
	/// </summary>
	protected void _StartQuest(QuestSettings settings, int settingsIndex)
	{
	    this.questRenderer.freeQuestSlots--;
	    settings.added = true;
	    settings.addedTime = _timer;
	    settings.appearTimeCounter = 0;
	    int uid = this._AddQuest(settings);
	    BaseQuest quest = Service.GameService.instance.questManager.GetQuest(uid);
	    quest.questCustomerUid = _uid;
	    quest.settingsIndex = settingsIndex;
	    if (quest.data.isBaseQuest)
	    { 
		// Dictionary.Add throws on a repeated settings index, so a cached base quest comes back
		// through RestartQuest, not here.
		this._cachedQuests.Add(quest.settingsIndex, quest);
		this._lastBaseQuestSettingsIndex = settingsIndex;
	    }
	    this._QuestHandlers(quest, true);
	    this._addedQuests.Add(uid, quest);
	}
	
	protected int _AddQuest(QuestSettings questSettings)
    {
    	this._questCounter++;
    	QuestManager quests = Service.GameService.instance.questManager;
	
		int uid = -1;
		// Quests with an inbox state go through InboxQuest; all others are added directly.
		if (questSettings.questDescriptor.data.hasInboxState)
		{
			uid = quests.InboxQuest(questSettings, this.questRenderer, true, this._questCustomerType);
		}
		else
		{
			uid = quests.AddQuest(questSettings, this.questRenderer, true, this._questCustomerType);
		}
		
		return uid;
    }
	
	protected virtual bool _CheckConstraints(QuestSettings settings)
	{
		return true;
	}
	
	/// <summary>
	/// The cache is built on first use; for a repeated fruit the first entry wins, and an unlisted
	/// fruit scales by 1.
	/// </summary>
	protected virtual float _MoneyPrizeScale(Service.FruitTypes fruit, BaseQuest quest)
	{
	    if (moneyPrizeScales == null) { return 1f; }
	    if (this._cachedMoneyPrizeScales == null)
	    {
			this._cachedMoneyPrizeScales = new Dictionary<Service.FruitTypes, MoneyPrizeScale>(moneyPrizeScales.Length);
			foreach (MoneyPrizeScale scale in moneyPrizeScales)
			{
			    if (!this._cachedMoneyPrizeScales.ContainsKey(scale.fruit))
			    {
			        this._cachedMoneyPrizeScales.Add(scale.fruit, scale);
			    }
			}
	    }
	    MoneyPrizeScale moneyPrizeScale = null;
	    if (this._cachedMoneyPrizeScales.TryGetValue(fruit, out moneyPrizeScale))
	    {
			return moneyPrizeScale.scale;
	    }
	    return 1f;
	}
	
	#endregion
	
	#region handlers
	protected virtual void OnStartQuest(BaseQuest quest)
	{
		// The first quest start ends the start-up interval and any restart pause.
		this.updateTimeInterval = this._baseUpdateTimeInterval;
		this._baseQuestRestarting = false;
		if (this._onStartQuest != null)
		{
		    this._onStartQuest.Invoke(quest);
		}
	}
	
	/// <summary>
	/// Counts the completion, scores a base quest, grants crystals and prizes, then checks for
	/// all-completed or failure and publishes statistics.
	/// </summary>
	protected virtual void OnCompleteQuest(BaseQuest quest)
	{
		this._completedQuestsCounter++;
		if (quest.data.isBaseQuest)
		{
		    this._CompleteBaseQuest(quest);
		}
	    // начисление докига кристалов в профиль,	
		Service.QuestsService.S_GiveCrystals(quest, quest.animatingCrystals);
		
		if (quest.data.givePrize)
		{
			// Lot changes are collected over all prizes and applied in one call per kind
			// afterwards; the stock list is never filled here.
			List<Lot> stockShopLots = new List<Lot>();
			List<Lot> addedShopLots = new List<Lot>();
			List<Lot> removedShopLots = new List<Lot>();
			List<Lot> lockShopLots = new List<Lot>();
			List<Lot> unlockShopLots = new List<Lot>();
			foreach (Prize prize in quest.data.prizes)
			{
				switch (prize.prizeType)
				{
					case PrizeTypes.Currency:
					    switch (prize.prizeCurrencyType)
					    {
							case Service.CurrencyTypes.Money:
							    float money = this.GetMoneyPrize(prize, quest);
							    Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.money += money;
							 break;
							case Service.CurrencyTypes.Crystals:
							    Service.GameService.instance.gameProgress.profile.profileProgress.progressData.crystals += prize.amount;
							 break;
						}
						break;
					case PrizeTypes.Achievement:
						Service.GameService.instance.gameProgress.profile.profileProgress.progressData.AddAchievement(prize.achievementType);
						break;
					case PrizeTypes.Product:
						ProductBuyDescriptor contextObject = Service.ShopService.instance.priceManager.FindBuyDescriptor(prize.lot);
						
						// Product prizes are created only for non-base quests: the prefab is
						// loaded, pack capacity is set and the item goes onto the prize carpet.
						if (contextObject != null && !quest.data.isBaseQuest)
						{
							UnityEngine.Object prefab = Service.ResourcesService.instance.resourceManager.LoadFromResources(contextObject.prefabName.Trim());
							GameObject instance = prefab as GameObject;
							if (contextObject.lot.packType != PackTypes.None)
							{
								Tool tool = instance.GetComponent<Tool>();
								if (tool != null)
								{
									// есликоробка семян - тогда проинициализировать семена сроками хранени€ и сроком созревани€ в магазине
									if (contextObject.autoSetup)
									{
										(tool as Seed).AutoSetup(contextObject);
									}
									
									// Small packs get the small capacity, every other pack type
									// the large one, and the pack starts full.
									tool.capacity = contextObject.lot.packType == PackTypes.Small ? Service.ShopService.instance.priceManager.smallPackCapacity : Service.ShopService.instance.priceManager.largePackCapacity;
									tool.filled = tool.capacity;
								}
							}
							
							Service.ContextService.instance.InitFlow(instance);
							Service.GameService.instance.prizeCarpet.AddItem(instance);
						}
						
						break;
					case PrizeTypes.AddShopLots:
						addedShopLots.AddRange(prize.addedShopLots);
					break;
					case PrizeTypes.RemoveShopLots:
						removedShopLots.AddRange(prize.removedShopLots);
					break;
					case PrizeTypes.LockShopLots:
						lockShopLots.AddRange(prize.lockShopLots);
					break;
					case PrizeTypes.UnlockShopLots:
						unlockShopLots.AddRange(prize.unlockShopLots);
					break;
                    case PrizeTypes.DnD:
					{
						// If both flags are set, unlocking wins because it is applied second.
						if (prize.lockDnD) DraggingController.lockDragging = true;
						if (prize.unlockDnD) DraggingController.lockDragging = false;
					}
					break;
				}
			}
			Service.ShopService.instance.shopManager.AddLots(ShelfTypes.Stock, stockShopLots.ToArray());
			Service.ShopService.instance.shopManager.AddLots(addedShopLots.ToArray());
			Service.ShopService.instance.shopManager.RemoveLots(removedShopLots.ToArray());
			Service.ShopService.instance.shopManager.LockLots(lockShopLots.ToArray(), true);
			Service.ShopService.instance.shopManager.LockLots(unlockShopLots.ToArray(), false);
		}
		// Example: with 3 settings, the third completion fires the event; a Base customer also
		// reports the level as completed.
		if (_completedQuestsCounter == questSettings.Length)
		{
		    this._DispatchEvent(this._onAllQuestsCompleted, null, "QuestCustomer.OnAllQuestsCompleted");
			if (_questCustomerType == QuestCustomerTypes.Base)
			{
				Service.GameService.instance.gameWorkflow.LevelCompleted(true);
			}
		}
		else
		{
			this._CheckQuestsFailed();
		}
		
		this.Statistic();
	}
	
	/// <summary>
	/// Once every quest has ended and at least one timed out, the quests have failed.
	/// </summary>
	private void _CheckQuestsFailed()
	{
		// For example, with 4 settings, 2 completed, 1 timed out and 1 inbox timeout count as
		// failure. Inbox timeouts alone never trigger the check.
		if (_timeoutQuestsCounter != 0 && _completedQuestsCounter + _timeoutQuestsCounter + _inboxTimeoutQuestsCounter == questSettings.Length)
		{
		    this._DispatchEvent(this._onQuestsFailed, null, "QuestCustomer.OnQuestsFailed");
		}
	}
	
	private void OnTimeoutQuest(BaseQuest quest)
	{
		this._timeoutQuestsCounter++;
		this._CheckQuestsFailed();
	}

	private void OnTimeoutInboxQuest(BaseQuest quest)
	{
		this._inboxTimeoutQuestsCounter++;
	}
	
	/// <summary>
	/// Lowers _questCounter, forgets the quest, detaches all handlers, and sets _finished so the
	/// next frame processes settings at once.
	/// </summary>
	protected virtual void OnFinishQuest(BaseQuest quest)
	{
		this._finished = true;
		this._questCounter--;
		quest.questCustomerType = QuestCustomerTypes.None;
		quest.questCustomerUid = -1;
		this._addedQuests.Remove(quest.uid);
		this._QuestHandlers(quest, false);
		if (this._onFinishQuest != null)
		{
		    this._onFinishQuest.Invoke(quest);
		}
	}

	private void _CompleteBaseQuest(BaseQuest quest)
	{
		// Stars come from the quest's finish time minus its start time.
		Service.GameService.instance.gameProgress.profile.profileProgress.roofProgress.levelProgress.progressData.stars = 
			quest.QuestStars(quest.questSettings.finishedTime - quest.questSettings.startedTime);

		Service.GameService.instance.gameProgress.profile.profileProgress.progressData.UpdateBestResult(Service.GameService.instance.gameProgress.profile);
	}		

	#endregion
	
	private void _Handlers(bool addHandlers)
	{
	    // Repeated calls with the same value do nothing, so the subscription is never doubled or
	    // removed twice.
	    if (addHandlers == this._handlersWereAdded) return;

		this._handlersWereAdded = addHandlers;
		if (addHandlers)
		{
		    Service.GameService.instance.gameProgress.eventDispatcher[QuestManagerEventTypes.RegisterQuestCustomer] += this.QuestManagerHandler;
		}
	    else
	    {
			Service.GameService.instance.gameProgress.eventDispatcher[QuestManagerEventTypes.RegisterQuestCustomer] -= this.QuestManagerHandler;
	    }
	}
	
	/// <summary>
	/// Registers with or unregisters from the manager; initialization runs only on registration.
	/// </summary>
	private void QuestManagerHandler(QuestManagerEventTypes dataType, QuestManager questManager, bool register)
	{
	    questManager.RegisterQuestCustomer(this, register);
	    if (register)
	    {
			this._Init();
	    }
	}
	
	#region unity	
	/// <summary>
	/// Does nothing beyond the base call unless ContextService.dev is true. Otherwise it subscribes
	/// to registration, swaps in the start interval and creates the base quest cache.
	/// </summary>
	protected override void _Awake()
	{
	    base._Awake();
	    if (!Service.ContextService.dev) {return;}
	    
	    this._Handlers(true);
	    
	    this._baseUpdateTimeInterval = this.updateTimeInterval;
	    this.updateTimeInterval = this.startUpdateTimeInterval;

		this.Statistic();

		this._InitCustomerType();
		if (this._questCustomerType == QuestCustomerTypes.Base)
		{
		    this._cachedQuests = new Dictionary<int, BaseQuest>();
		}
	}

	protected override void _Start() 
	{
		base._Start();

	    if (!Service.ContextService.dev) {return;}

	    this._InitStars();
	}

	protected override void _Update() 
	{	
		base._Update();

		this._timer = Service.GameService.instance.currentTime;

		// A finished quest bypasses the interval wait.
		if (!this._finished && !this._UpdateInterval()) return;
		
		this._finished = false;
		this._ProcessQuestSettings(this._updateTimeIntervalCounter);

		// The next interval is measured from this pass.
		this._updateStartTime = _timer;
		this._updateTimeIntervalCounter = 0;
	}

	protected override void _OnDestroy()
	{
		this._Handlers(false);
		base._OnDestroy();
	}
	#endregion
	
	#region IComponentMethods
	/// <summary>
	/// Performs the same setup as the dev path's _Awake, _Start and registration, without the dev
	/// check or event subscription.
	/// </summary>
	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

		this.Statistic();

		this._InitCustomerType();
		this._InitStars();
		
		this._baseUpdateTimeInterval = this.updateTimeInterval;
		this.updateTimeInterval = this.startUpdateTimeInterval;
		
		if (this._questCustomerType == QuestCustomerTypes.Base)
		{
		    this._cachedQuests = new Dictionary<int, BaseQuest>();
		}

		this._Init();
	}
	#endregion
}
