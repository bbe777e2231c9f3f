/*
 * Displays started quests as boxes carried on unlocked lifts. Unlocking a lift adds its position
 * in _unlockedLifts to allowedIndexes and adds one free slot. OnStartQuest takes the first free
 * index, fills a pooled box and plays the lift animation, attaching the box at the animation's
 * midpoint. Completing or breaking a quest runs _CloseQuest, which plays the lift again, recycles
 * the box at the midpoint and gives back the index and slot only when the animation ends.
 * _startedQuests and _startedItems are keyed by quest uid and change together.
 */
using System.Collections.Generic;

using Service;
using Util;
using UnityEngine;

[AddComponentMenu("Quests/Renderers/AdditionalQuestRenderer")]
public class AdditionalQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public List<LiftDataModel> lifts;
	//-------------------------------------------------------------------------
	private List<int> _allowedIndexes = new List<int>();
	/// <summary>
	/// Quests currently on a lift, keyed by uid. _CloseQuest also uses this to ignore quests it
	/// does not know.
	/// </summary>
	private Dictionary<int, BaseQuest> _startedQuests = new Dictionary<int, BaseQuest>();
	private Dictionary<int, GameObject> _startedItems = new Dictionary<int, GameObject>();
	private List<LiftDataModel> _unlockedLifts = new List<LiftDataModel>();

	/// <summary>
	/// Lazily built list of the Action-type quests in _startedQuests. After it is built,
	/// OnStartQuest and _CloseQuest keep it in step.
	/// </summary>
	private List<BaseQuest> _cachedActionQuests;

	public List<BaseQuest> actionQuests
	{
		get
		{
			if( _cachedActionQuests == null )
			{
				_cachedActionQuests = _InitCache( _startedQuests );
			}

			return _cachedActionQuests;
		}
	}

	//-------------------------------------------------------------------------
    public List<int> allowedIndexes
	{
		get { return _allowedIndexes; }
		set { _allowedIndexes = value; }
	}

	//-------------------------------------------------------------------------
	public override void QuestHandlers( BaseQuest quest, bool addHandlers )
	{
		base.QuestHandlers( quest, addHandlers );

		if( addHandlers )
		{
			quest.onStartQuest += OnStartQuest;
			quest.onCompleteQuest += OnCompleteQuest;
			quest.onBreakQuest += OnBreakQuest;
		}
		else
		{
			quest.onStartQuest -= OnStartQuest;
			quest.onCompleteQuest -= OnCompleteQuest;
			quest.onBreakQuest -= OnBreakQuest;
		}
	}

	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		// A questLimit of -1 means no limit. With questLimit 2 and _questCounter 2 this returns
		// false even when lifts are free.
		return (freeQuestSlots > 0) && (_questCounter < questLimit || questLimit == -1);
	}

	//-------------------------------------------------------------------------
	protected override BaseQuest _GetStartedQuest()
	{
		// Reuses the previous answer while that quest is still Started. Otherwise it scans the
		// values backwards in dictionary order and keeps the first Started one it finds, or null.
		if( _lastStartedQuest == null || _lastStartedQuest.state != QuestStates.Started )
		{
			List<BaseQuest> quests = new List<BaseQuest>( _startedQuests.Values );
			_lastStartedQuest = null;

			for( int i = quests.Count - 1; i >= 0; i-- )
			{
				if( quests[i].state == QuestStates.Started )
				{
					_lastStartedQuest = quests[i];
					break;
				}
			}
		}

		return _lastStartedQuest;
	}

	//-------------------------------------------------------------------------
	protected override void OnStartQuest( BaseQuest quest )
	{
		_questCounter++;

		// Throws if allowedIndexes is empty. CanRender requires freeQuestSlots > 0, and slots and
		// indexes are added together in LockChangedHandler and at the end of the close animation.
		int index = allowedIndexes[0];
		LiftDataModel lift = _unlockedLifts[index];

		// Indexes are handed out first in, first out. For example, with allowedIndexes [2, 0] this
		// quest gets lift 2 and [0] remains.
		_allowedIndexes.RemoveAt( 0 );

		GameObject goQuest = _recyclerBoxes.nextFree;
		goQuest.transform.localScale = Vector3.zero;
		ActionQuest aq = quest as ActionQuest;
		NeighborQuestItem neighborQuestItem = goQuest.GetComponent<NeighborQuestItem>();
		ContainerConstraintsController ccc = goQuest.GetComponentInChildren<ContainerConstraintsController>();
		ProductComponent[] productComponents = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;

		if( aq != null )
		{
			aq.useTargetActionController = true;
		}

		if( ccc != null )
		{
			ccc.allowedComponents.Clear();
			ccc.productType = quest.data.productType;
			ccc.allowedComponents = new List<ProductComponent>( productComponents );
		}

		if( aq != null )
		{
			aq.targetActionController = goQuest.GetComponent<ActionController>();
		}
		quest.view = goQuest.transform;
		neighborQuestItem.Init( quest );
		neighborQuestItem.index = index;

		if (quest.data.questType == QuestTypes.Action)
		{
			// This runs before _startedQuests.Add. If the cache is still unbuilt, _InitCache
			// builds it without this quest, so the Add does not list the quest twice.
			actionQuests.Add(quest);
		}

		// The quest is recorded as started at once, so closing it before the middle of the lift
		// animation still finds it to close.
		_startedQuests.Add( quest.uid, quest );
		_startedItems.Add( quest.uid, goQuest );

		lift.liftAnimationController.onMiddleAnimation = ( GameObject goLift ) =>
		{
			// Runs at the animation's midpoint. It moves the box onto the lift 20 units up at full
			// scale and destroys the box's own UIPanel. It then clears the callback so later plays
			// of this lift do not run it again.
			goQuest.transform.parent = goLift.transform;
			goQuest.transform.localScale = Vector3.one;
			goQuest.transform.localPosition = new Vector3( 0, 20, 0 );

			UIPanel uiPanel = goQuest.GetComponent<UIPanel>();
			if( uiPanel != null )
			{
				GameObject.Destroy( uiPanel );
			}

			lift.liftAnimationController.onMiddleAnimation = null;
		};

		lift.liftAnimationController.Play();

		base.OnStartQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnCompleteQuest( BaseQuest quest )
	{
		_CloseQuest( quest );

		base.OnCompleteQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnBreakQuest( BaseQuest quest )
	{
		_CloseQuest( quest );

		base.OnBreakQuest( quest );
	}

	private void _CloseQuest( BaseQuest quest )
	{
		// Quests not recorded as started here (never started, or already closed) are ignored.
		if( !_startedQuests.ContainsKey( quest.uid ) ) return;

		// The box's NeighborQuestItem still carries the lift index that was set at start.
		GameObject goQuest = _startedItems[quest.uid];

		if (quest.data.questType == QuestTypes.Action)
		{
			actionQuests.Remove(quest);
		}

		_startedQuests.Remove( quest.uid );
		_startedItems.Remove( quest.uid );

		_questCounter--;
			
		NeighborQuestItem questItem = goQuest.GetComponent<NeighborQuestItem>();
		int index = questItem.index;
		LiftDataModel lift = _unlockedLifts[index];

		ActionQuest aq = quest as ActionQuest;
		if( aq != null )
		{
			aq.useTargetActionController = false;
		}

		// At the midpoint the first product component is removed from the box's allowed fruits and
		// the box goes back to the pool. Only then is the end handler set, so the index and slot
		// are released when this closing animation finishes.
		lift.liftAnimationController.onMiddleAnimation = ( GameObject goLift ) =>
		{
			if( questItem.sharedData != null )
			{
				ProductComponent[] productComponents = quest.data.randomQuest ? quest.data.randomQuestProductComponents : quest.data.productComponents;
				questItem.sharedData.fruitConstraintsController.allowedFruits.Remove( productComponents[0].componentType );
			}

			goQuest.transform.parent = null;
			_recyclerBoxes.FreeObject( goQuest );

			lift.liftAnimationController.onEndAnimation = ( GameObject go ) =>
			{
				allowedIndexes.Add( index );
				freeQuestSlots++;

				lift.liftAnimationController.onEndAnimation = null;
			};
		};

		lift.liftAnimationController.Play();
	}
		
	private void LockChangedHandler( LiftDataModel model, bool oldValue, bool newValue )
	{
		// Only an unlock (new value false) counts. Each unlocked lift gets the next index; for
		// example, the third lift unlocked gets index 2 and one more free slot. Locking a lift
		// again removes nothing.
		if( !newValue )
		{
			_unlockedLifts.Add( model );
			allowedIndexes.Add( _unlockedLifts.Count - 1 );
			freeQuestSlots++;
		}
	}

	//----------------------------------------------------------------
	private List<BaseQuest> _InitCache( Dictionary<int, BaseQuest> cachingData )
	{
		List<BaseQuest> filteredData = new List<BaseQuest>( cachingData.Count );

		foreach (BaseQuest cashingDataItem in cachingData.Values)
		{
			if( cashingDataItem.data.questType == QuestTypes.Action )
			{
				filteredData.Add( cashingDataItem );
			}
		}

		return filteredData;
	}

	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.AdditionalQuestRenderer;

		base._Awake();

		// The recycler, slot count and registration are set up here only when ContextService.dev
		// is set. Otherwise ComponentStageInit and ServiceStageInit do the same work.
		if( !ContextService.dev ) return;

		_recyclerBoxes = new ObjectRecycler( Resources.Load( "lift.quests.box.prefab" ) as GameObject );
		freeQuestSlots = allowedIndexes.Count;

		QuestsService.instance.additionalQuestRenderer = this;
	}

	protected override void _Start()
	{
		base._Start();

		if( !ContextService.dev ) return;

		foreach( LiftDataModel lift in lifts )
		{
			if( lift != null )
			{
				lift.onLockChanged += LockChangedHandler;
			}
		}
	}

	public override void ServiceStageInit()
	{
		base.ServiceStageInit();
	
		QuestsService.instance.additionalQuestRenderer = this;
	}

	public override void HandlersStageInit()
	{
		base.HandlersStageInit();
		foreach( LiftDataModel lift in lifts )
		{
			lift.onLockChanged += LockChangedHandler;
		}
	}

	public override void ComponentStageInit()
	{
		base.ComponentStageInit();

		_recyclerBoxes = new ObjectRecycler( Resources.Load( "lift.quests.box.prefab" ) as GameObject );
		// Starts with one slot per index already in allowedIndexes. LockChangedHandler adds one
		// more for each lift unlocked later.
		freeQuestSlots = allowedIndexes.Count;
	}
	//-------------------------------------------------------------------------
}
