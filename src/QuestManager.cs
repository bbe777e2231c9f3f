// Game progress & events system
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestManager : EventDispatcher, IServiceStageInit {

	#region STORAGE
	
	private const string INT32_LAST_UID="_lastUid";
	private const string QUESTS_REPOSITORY="_questsRepository";

	#endregion
	
	/// <summary>
	/// Created empty on first read. Assigning a new list drops the uid dictionary, so cachedQuests
	/// is rebuilt from the new list; changing the returned list in place does not refresh that
	/// dictionary.
	/// </summary>
	public List<BaseQuest> quests {
		get {
			if(_quests==null)
				_quests = new List<BaseQuest>();
			return _quests;
		} set {
			_quests=value;
			_cachedQuests=null;
		}
	}
	
	/// <summary>
	/// Created empty on first read; RegisterQuestCustomer keeps this list and the uid dictionary
	/// holding the same customers.
	/// </summary>
	public List<QuestCustomer> registeredQuestCustomers {
		get {
			if(_registeredQuestCustomers==null)
				_registeredQuestCustomers = new List<QuestCustomer>();
			return _registeredQuestCustomers;
		}
	}
	
	
	/// <summary>
	/// Same lazy list for renderers, kept in step with their dictionary by RegisterQuestRenderer.
	/// </summary>
	public List<QuestRenderer> registeredQuestRenderers {
		get {
			if(_registeredQuestRenderers==null)
				_registeredQuestRenderers = new List<QuestRenderer>();
			return _registeredQuestRenderers;
		}
	}
	
	/// <summary>
	/// Number of _Update calls that return early. With 2, the counter reaches 1 and 2 and returns,
	/// then reaches 3, which is greater than 2, so the third call is the first to run.
	/// </summary>
	public int skipFrames=2;
	
	public int  levelMaxStars {
		get {
			return _levelMaxStars;
		} set {
			_levelMaxStars=value;	
		}
	}
	
	private List<BaseQuest> _quests;
	private List<QuestCustomer> _registeredQuestCustomers;
	private List<QuestRenderer> _registeredQuestRenderers;
	private Dictionary<int,BaseQuest> _cachedQuests;
	private Dictionary<int,QuestCustomer> _cachedQuestCustomers;
	private Dictionary<QuestRendererTypes,QuestRenderer> _cachedQuestRenderers;
	
	/// <summary>
	/// Quests given DoUpdate every processed frame, keyed by uid; filled by AddToUpdateList and
	/// emptied only through the removal queue.
	/// </summary>
	private Dictionary<int,BaseQuest> _updateQuests = new Dictionary<int,BaseQuest>();
	/// <summary>
	/// Every created or re-added quest keyed by uid; GetQuest, IsQuestAdded and _OnDestroy read
	/// from here.
	/// </summary>
	private Dictionary<int,BaseQuest> _questsRepository = new Dictionary<int,BaseQuest>();
	
	/// <summary>
	/// Uids of finished quests waiting to leave the repository at the end of the next processed
	/// _Update.
	/// </summary>
	private List<int> _removedQuests=new List<int>();
	/// <summary>
	/// Uids waiting to leave _updateQuests at the end of the next processed _Update.
	/// </summary>
	private List<int> _removedUpdateQuests=new List<int>();
	/// <summary>
	/// Uids passed to AddQuest(BaseQuest) with no removal pending; OnFinishedQuest will not queue
	/// these for removal until the next processed _Update clears the list.
	/// </summary>
	private List<int> _unremovedQuests= new List<int>();
	/// <summary>
	/// Uids added to the update list since the last processed frame; _Update runs these first, then
	/// skips them in the main loop.
	/// </summary>
	private List<int> _lastAddedToUpdateList= new List<int>();

	private bool _skipFrame=true;
	private int _lastUid;
	private int _skipFramesCounter;
	private int _cachedLevelMaxStars=-1;
	public int _levelMaxStars=10;
		
	public GameProgressEventDispatcher eventDispatcher { get { return Service.GameService.instance.gameProgress.eventDispatcher;  } }
	
	private Dictionary<int,BaseQuest> cachedQuests {
		get {
			if(_cachedQuests==null) {
				_cachedQuests = _InitCache(quests);
			}
			return _cachedQuests;
		}
	}
	
	private Dictionary<int,QuestCustomer> cachedQuestCustomers {
		get {
			if(_cachedQuestCustomers==null) {
				_cachedQuestCustomers = _InitCache(registeredQuestCustomers);
			}
			return _cachedQuestCustomers;
		}
	}
	
	private Dictionary<QuestRendererTypes,QuestRenderer> cachedQuestRenderers {
		get {
			if(_cachedQuestRenderers==null) {
				_cachedQuestRenderers = _InitCache(registeredQuestRenderers );
			}
			return _cachedQuestRenderers;
		}
	}

	/// <summary>
	/// Returns false with qc null when no customer has that uid.
	/// </summary>
	public bool GetQuestCustomer(int customerUid, out QuestCustomer qc) {
		qc=null;
		return cachedQuestCustomers.TryGetValue(customerUid,out qc);
	}
	
	public bool GetQuestRenderer(QuestRendererTypes rendererUid, out QuestRenderer qr) {
		qr=null;
		return cachedQuestRenderers.TryGetValue(rendererUid,out qr);
	}
	
	/// <summary>
	/// Register adds to both the uid dictionary and the list, refusing a uid that is already
	/// registered and keeping the first. Unregister refuses a uid that is not registered. Either
	/// refusal is logged, returns false and changes nothing.
	/// </summary>
	public bool RegisterQuestCustomer(QuestCustomer qc, bool register) {
		if(register) {
			QuestCustomer registered=null;			
			if( cachedQuestCustomers.TryGetValue(qc.uid,out registered) ) {
				Debug.LogError(string.Format("[QuestManager] dublicate questCustomers uid({0}): qc_1({1}) <-> qc_2({2})",qc.uid,registered.gameObject.name,qc.gameObject.name));
				return false;
			}
				
			cachedQuestCustomers.Add(qc.uid,qc);
			registeredQuestCustomers.Add(qc);
			return true;
		}
		else {
			if( !cachedQuestCustomers.ContainsKey(qc.uid) ) {
				Debug.LogError(string.Format("[QuestManager] can't unregister not registered questCustomer(name:{0} | uid{1}) )",qc.gameObject.name,qc.uid ));
				return false;
			}
			cachedQuestCustomers.Remove(qc.uid);
			registeredQuestCustomers.Remove(qc);
			return true;
		}
	}
	
	/// <summary>
	/// Works like RegisterQuestCustomer, but renderers are keyed by their QuestRendererTypes value,
	/// so only one renderer per type can be registered at a time.
	/// </summary>
	public bool RegisterQuestRenderer(QuestRenderer qr, bool register) {
		if(register) {
			QuestRenderer registered=null;			
			if( cachedQuestRenderers.TryGetValue(qr.uid,out registered) ) {
				Debug.LogError(string.Format("[QuestManager] dublicate questRenderers uid({0}): qr_1({1}) <-> qr_2({2})",qr.uid.ToString(),registered.gameObject.name,qr.gameObject.name));
				return false;
			}				
			cachedQuestRenderers.Add(qr.uid,qr);
			registeredQuestRenderers.Add(qr);
			return true;
		}
		else {
			if( !cachedQuestRenderers.ContainsKey(qr.uid) ) {
				Debug.LogError(string.Format("[QuestManager] can't unregister not registered questRenderer(name:{0} | uid{1}) )",qr.gameObject.name,qr.uid.ToString() ));
				return false;
			}
			cachedQuestRenderers.Remove(qr.uid);
			registeredQuestRenderers.Remove(qr);
			return true;
		}
	}
			
	/// <summary>
	/// Публичный метод для того, чтобы при заходе в игру все контесты на кроватке
	/// смогли проверить свои квесты (и расставить нужные розовые колбочки)
	/// </summary>
	/// <param name="quest">
	/// A <see cref="BaseQuest"/>
	/// </param>
	public void AddToUpdateList(BaseQuest quest) {	
		// A uid whose removal is still queued has the removal cancelled instead of being inserted
		// again. Otherwise Dictionary.Add throws if the uid is already present. Either way the uid
		// is marked so the next processed frame updates it first.
		if (_removedUpdateQuests.Contains(quest.uid) ) {
			_removedUpdateQuests.Remove(quest.uid);
		} else {
			_updateQuests.Add(quest.uid, quest);
		}
		_lastAddedToUpdateList.Add(quest.uid);
	}
	
	/// <summary>
	/// Публичный метод для закапывания регулярных квестов (например, когда игрок расходует все семечки перестает проверять менеджером квестов  квесты на семечки)
	/// </summary>
	/// <param name="quest">
	/// A <see cref="BaseQuest"/>
	/// </param>
	public void RemoveFromUpdateList(BaseQuest quest) {		
		// Only queues the uid; the quest still gets DoUpdate in the next processed frame, because
		// removal runs after the update loops.
		_removedUpdateQuests.Add(quest.uid);	
	}
	
	
	/// <summary>
	/// Puts an existing quest back into the repository under its own uid without touching the
	/// removal queues; Dictionary.Add throws if that uid is still stored.
	/// </summary>
	public int ReaddQuest(BaseQuest quest, bool fireEvent,QuestCustomerTypes questCustomerType) {
		_questsRepository.Add(quest.uid,quest);
		quest.questCustomerType=questCustomerType;
		if(fireEvent)
			eventDispatcher.FireEvent(QuestEventTypes.AddQuest, quest);		
		return quest.uid;
	}
	
	/// <summary>
	/// Inserts nothing into the repository. A pending removal of this uid is cancelled; if none is
	/// pending, the uid is recorded so a finish later in the same frame does not queue one.
	/// </summary>
	public int AddQuest(BaseQuest quest, bool fireEvent,QuestCustomerTypes questCustomerType) {
		if(_removedQuests.Contains( quest.uid)) {
			_removedQuests.Remove(quest.uid);
		} else {
			_unremovedQuests.Add(quest.uid);
		}
		quest.questCustomerType=questCustomerType;
		if(fireEvent)
			eventDispatcher.FireEvent(QuestEventTypes.AddQuest, quest);		
		return quest.uid;
	}
		
	/// <summary>
	/// Creates and stores the quest but attaches no manager handlers and does not start it;
	/// StartQuest does both.
	/// </summary>
	public int AddQuest(QuestDescriptor questDescriptor, QuestRenderer questRenderer, bool fireEvent,QuestCustomerTypes questCustomerType) {	
		BaseQuest quest = _CreateQuest(questDescriptor,questRenderer,questCustomerType);		
		if(fireEvent)
			eventDispatcher.FireEvent(QuestEventTypes.AddQuest, quest);		
		return quest.uid;
	}
	
	public int AddQuest(QuestSettings questSettings, QuestRenderer questRenderer, bool fireEvent,QuestCustomerTypes questCustomerType) {
		BaseQuest quest = _CreateQuest(questSettings.questDescriptor,questRenderer,questCustomerType);
		// Settings are assigned after the constructor has run, so quest constructors see only the
		// descriptor data.
		quest.questSettings=questSettings;
		if(fireEvent)
			eventDispatcher.FireEvent(QuestEventTypes.AddQuest, quest);		
		return quest.uid;
	}
	
	public bool StartQuest(int uid) {
		BaseQuest quest = GetQuest(uid);
		if(quest==null)
			return false;
		
		// Removing before adding leaves one subscription of each handler even if the quest was
		// already inboxed or started, since removing an unsubscribed delegate does nothing.
		// Handlers are attached before Start so events it raises reach the manager.
		_Handlers(quest,false);
		_Handlers(quest,true);
		quest.Start();		
		eventDispatcher.FireEvent(QuestEventTypes.StartQuest, quest);	
		return true;
	}
	
	public int InboxQuest(QuestSettings questSettings, QuestRenderer questRenderer, bool fireEvent,QuestCustomerTypes questCustomerType) {
		BaseQuest quest = _CreateQuest(questSettings.questDescriptor,questRenderer, questCustomerType);
		quest.questSettings=questSettings;
		// A new quest has no subscriptions yet, so handlers are only added here; a later
		// StartQuest removes and re-adds them.
		_Handlers(quest,true);		
		quest.Inbox();
		if(fireEvent)
			eventDispatcher.FireEvent(QuestEventTypes.InboxQuest, quest);		
		return quest.uid;
	}
	
	public bool CompleteQuest(int uid) {
		BaseQuest quest = GetQuest(uid);
		if(quest==null)
			return false;
		
		// Returns false for an unknown uid; otherwise the CompleteQuest event is fired after the
		// quest's own Complete call returns.
		quest.Complete();
		eventDispatcher.FireEvent(QuestEventTypes.CompleteQuest, quest);	
		return true;
	}
	
	public BaseQuest GetQuest(int uid) {
		BaseQuest quest=null;
		_questsRepository.TryGetValue(uid,out quest);
		return quest;
	}
	
	public bool IsQuestAdded(QuestDescriptorData data,List<QuestCustomerTypes> ignoreDublicates) {
		// Quests in state None never count, and a null ignore list skips no customer type. The
		// first stored quest whose data matches by SoftEquals ends the search with true.
		foreach(BaseQuest quest in _questsRepository.Values) {
			if(ignoreDublicates!=null && ignoreDublicates.Contains( quest.questCustomerType) )
				continue;
				
			if(quest.state!=QuestStates.None && quest.data.SoftEquals(data,true) )
				return true;
		}		
		return false;		
	}
	
	
	private Dictionary<int,BaseQuest> _InitCache(List<BaseQuest> cachingData) {
		// Dictionary.Add throws on a repeated uid, so the list must hold distinct uids; an empty
		// list gives an empty dictionary.
		Dictionary<int,BaseQuest> result = new Dictionary<int, BaseQuest>(cachingData.Count);
		foreach(BaseQuest item in cachingData ) {
			result.Add(item.uid,item);
		}
		return result;
	}
	
	private Dictionary<int,QuestCustomer> _InitCache(List<QuestCustomer> cachingData) {
		Dictionary<int,QuestCustomer> result = new Dictionary<int, QuestCustomer>(cachingData.Count);
		foreach(QuestCustomer item in cachingData ) {
			result.Add(item.uid,item);
		}
		return result;
	}
	
	private Dictionary<QuestRendererTypes,QuestRenderer> _InitCache(List<QuestRenderer> cachingData) {
		Dictionary<QuestRendererTypes,QuestRenderer> result = new Dictionary<QuestRendererTypes, QuestRenderer>(cachingData.Count);
		foreach(QuestRenderer item in cachingData ) {
			result.Add(item.uid,item);
		}
		return result;
	}
	
	private void OnCompleteQuest(BaseQuest quest) {
		eventDispatcher.FireEvent(QuestEventTypes.CompleteQuest, quest);		
	}

	private void OnTimeoutQuest(BaseQuest quest) {
		eventDispatcher.FireEvent(QuestEventTypes.TimeoutQuest, quest);		
	}
	
	private void OnTimeoutInboxQuest(BaseQuest quest) {
		eventDispatcher.FireEvent(QuestEventTypes.TimeoutInboxQuest, quest);		
	}
	
	private void OnBreakQuest(BaseQuest quest) {
		eventDispatcher.FireEvent(QuestEventTypes.BreakQuest, quest);		
	}
	
	private void OnFinishedQuest(BaseQuest quest) {
		// Removal from the repository waits for the end of the next processed _Update, unless the
		// quest was passed to AddQuest earlier that frame. Handlers are dropped at once so no
		// further quest events reach the manager.
		if(!_unremovedQuests.Contains(quest.uid)) {
			_removedQuests.Add(quest.uid);
		}
		_Handlers(quest,false);

	}	
	
	private void _Handlers(BaseQuest quest, bool addHandlers) {
		// Subscribes or unsubscribes the same five quest events, so one call with false undoes one
		// call with true.
		if(addHandlers) {			
			quest.onInboxTimeoutQuest+=OnTimeoutInboxQuest;
			quest.onCompleteQuest+=OnCompleteQuest;
			quest.onTimeoutQuest+=OnTimeoutQuest;
			quest.onBreakQuest+=OnBreakQuest;
			quest.onFinishedQuest+=OnFinishedQuest;
		}
		else {
			quest.onInboxTimeoutQuest-=OnTimeoutInboxQuest;
			quest.onCompleteQuest-=OnCompleteQuest;
			quest.onTimeoutQuest-=OnTimeoutQuest;
			quest.onBreakQuest-=OnBreakQuest;
			quest.onFinishedQuest-=OnFinishedQuest;		
		}		
	}
	
	private BaseQuest _CreateQuest(QuestDescriptor questDescriptor, QuestRenderer questRenderer, QuestCustomerTypes customerType) {
		// Post-increment: the first quest gets uid 0 and leaves _lastUid at 1, the next gets 1,
		// and so on.
		int uid=_lastUid++;
		BaseQuest quest = null;		
		switch(questDescriptor.data.questType) {
		case QuestTypes.GatherFruit:
			quest = new GatherFruitQuest(uid, questDescriptor.data,customerType);
			break;
		case QuestTypes.Earn:
			quest = new EarnQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Produce:
			quest = new ProduceQuest(uid, questDescriptor.data, customerType);
			break;	
		case QuestTypes.Upgrade:
			quest = new UpgradeQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Action:
			quest = new ActionQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Buy:
			quest = new BuyQuest(uid, questDescriptor.data, customerType);
			break;	
		case QuestTypes.Compose:
			quest = new ComposeQuest(uid, questDescriptor, customerType);
			break;	

		case QuestTypes.CompleteQuest:
			quest = new CompleteQuestQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Sale:
			quest = new SaleQuest(uid, questDescriptor.data, customerType);
			break;	
		case QuestTypes.Message:
			quest = new MessageQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Diary:
			// Diary and Shop write their uiType into the descriptor's data before building a
			// UIOpenQuest, so that data keeps the value afterwards.
			questDescriptor.data.uiType=UITypes.Diary;
			quest = new UIOpenQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Shop:
			questDescriptor.data.uiType=UITypes.Shop;
			quest = new UIOpenQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.UIOpen:
			quest = new UIOpenQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.Trigger:
			quest = new TriggerQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.ShopShelf:
			quest = new ShopShelfQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.PlantsCounter:
			quest = new PlantsCounterQuest(uid, questDescriptor.data, customerType);
			break;		
		case QuestTypes.DryingYellow:
			quest = new DryingYellowQuest(uid, questDescriptor.data, customerType);
			break;		
		case QuestTypes.NoneBreakNeighbor:
			quest = new NoneBreakNeighborQuest(uid, questDescriptor.data, customerType);
			break;		
		case QuestTypes.Multiaction:
			quest = new MultiactionQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.StartFactory:
			quest = new StartRecipeFactoryQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.DnD:
			quest = new DnDQuest(uid, questDescriptor.data, customerType);
			break;
		case QuestTypes.FillBasket:
			quest = new FillBasketQuest(uid, questDescriptor.data,customerType);
			break;
		case QuestTypes.UnlockShopLot:
			quest = new UnlockShopLotQuest(uid, questDescriptor.data, customerType);
			break;
        case QuestTypes.Achievement:
			quest = _CreateAchievQuest(uid, questDescriptor.data, customerType);
			break;
		
		// Unknown quest types fall back to a plain BaseQuest instead of failing.
		default:
			quest = new BaseQuest(uid, questDescriptor.data, customerType);
			break;		
		}
		_questsRepository.Add(uid,quest);
		quest.questRenderer=questRenderer;
		return quest;
	}
    
	/// <summary>
	/// Chooses the achievement quest class by achievementType; a type with no case becomes a plain
	/// BaseQuest. Constructors based on AchievQuest complete the quest at once when its achievement
	/// is already completed.
	/// </summary>
	private BaseQuest _CreateAchievQuest(int uid, QuestDescriptorData qdd, QuestCustomerTypes qct) {
		switch (qdd.achievementType) {
			case Service.AchievementTypes.Gather_X_Vegetables:
				return new GatherVegetablesAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Watering_X_Times:
				return new WateringAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Gather_X_Fruits :
				return new GatherFruitAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Gather_X_Flowers :
				return new GatherFlowersAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Gather_X_Mushrooms :
				return new GatherMushroomsAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Buy_All_Factories :
				return new BuyFactoriesAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Gather_X_The_Same_Row :
				return new GatherSameRowAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Row_Length_X :
				return new RowLengthAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Simultaneous_X_Plants :
				return new SimultaneousPlantsAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.American_Roof :
				return new AmericanRoofAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Italian_Roof :
				return new ItalianRoofAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Asian_Roof :
				return new AsianRoofAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Mexican_Roof :
				return new MexicanRoofAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.All_Roofs :
				return new AllRoofsAchievQuest(uid, qdd, qct);
			case Service.AchievementTypes.Earn_X_Money :
				return new EarnMoneyAchivQuest(uid, qdd, qct);
			default:
				return new BaseQuest(uid, qdd, qct);
		}
	}


	protected override void _Awake() {
		base._Awake();
		// Outside dev mode the manager is not published here; ServiceStageInit publishes it
		// instead.
		if(!Service.ContextService.dev)
			return;
		Service.GameService.instance.questManager=this;
	}

	protected override void _Start() {
		base._Start();
		// Announces this manager for renderer and then customer registration; _OnDestroy sends the
		// matching false events in the opposite order.
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(QuestManagerEventTypes.RegisterQuestRenderer,this,true);	
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(QuestManagerEventTypes.RegisterQuestCustomer,this,true);	
	}

	protected override void _Update() {
		base._Update();
		if(_skipFrame) {
			_skipFramesCounter++;
			if(_skipFramesCounter>skipFrames) {
				_skipFrame=false;
			} else {
				return;
			}
		}				
		
		// Quests added since the last processed frame update first, in the order they were added.
		if(_lastAddedToUpdateList.Count>0) {
			foreach(int key in _lastAddedToUpdateList) {
				_updateQuests[key].DoUpdate();
			}
		}
		
		// A quest finishing here can start the next one, so the loop runs over a copy.
		foreach(BaseQuest quest in new List<BaseQuest>(_updateQuests.Values)) {
			// Skipping the uids already updated above gives each quest one DoUpdate per processed
			// frame.
			if(!_lastAddedToUpdateList.Contains(quest.uid))
				quest.DoUpdate();
							
		}
		
		if(_lastAddedToUpdateList.Count>0) {
			_lastAddedToUpdateList.Clear();
		}

		// Removals are applied only after all updates, so a quest queued before this frame still
		// gets one more DoUpdate.
		foreach(int key in _removedUpdateQuests) {
			_updateQuests.Remove(key);
		}
		foreach(int key in _removedQuests) {
			_questsRepository.Remove(key);
		}
		
		
		// Per-frame queues are emptied here, so AddQuest's protection from removal lasts only
		// until this point.
		_unremovedQuests.Clear();
		_removedQuests.Clear();	
		_removedUpdateQuests.Clear();
	}

	protected override void _OnDestroy() {
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(QuestManagerEventTypes.RegisterQuestCustomer,this,false);	
		Service.GameService.instance.gameProgress.eventDispatcher.FireEvent(QuestManagerEventTypes.RegisterQuestRenderer,this,false);	
		// Quests in state None are skipped; every other stored quest loses the manager's handlers
		// and then removes its own.
		foreach(BaseQuest quest in _questsRepository.Values ) {
			if(quest.state==QuestStates.None)
				continue;
				
			_Handlers(quest,false);
			quest.RemoveHandlers();
		}
		
		Service.GameService.instance.questManager=null;
		base._OnDestroy();
	}
	
	#region IServiceStageInit implementation
	
	/// <summary>
	/// Publishes the manager regardless of dev mode.
	/// </summary>
	public void ServiceStageInit() {
		Service.GameService.instance.questManager=this;
	}
	
	#endregion
}
