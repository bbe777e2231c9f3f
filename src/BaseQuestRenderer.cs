/*
 * Shows the active base quest. On start it fills the diary and quest panel controllers, sets the
 * customer portrait, shows the diary, and may show or hide the shop button. _startedQuests tracks
 * running quests by uid, so timeout, break and completion are each handled once per quest.
 * Completion then asks the base quest customer for the next quest.
 */
using System.Collections.Generic;


using UnityEngine;
using Service;
using Util;

[AddComponentMenu("Quests/Renderers/BaseQuestRenderer")]
public class BaseQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public Transform questItem;
	//-------------------------------------------------------------------------
	protected QuestItem _questItem;
	//-------------------------------------------------------------------------
	public UISlider questsSlider;
	//-------------------------------------------------------------------------
	public UISprite spritePerson;
	//-------------------------------------------------------------------------
	public float sliderStep = 122;
	public float scaleFactor = 2.62f;
	//-------------------------------------------------------------------------
	private bool _scrolling;
	private Vector3 _targetPosition;
	//-------------------------------------------------------------------------
	private int _currentQuestIndex;
	public int currentQuestIndex
	{
		set 
		{
			// Values outside 0..questsSlider.numberOfSteps are ignored. With 5 steps, setting 6 or
			// -1 keeps the old index, while 5 itself is accepted.
			if( value >= 0 && value <= this.questsSlider.numberOfSteps )
			{
				_currentQuestIndex = value;
			}
		}
		
		get
		{
			return _currentQuestIndex;
		}
	}
	//-------------------------------------------------------------------------
	private Dictionary<int, BaseQuest> _startedQuests = new Dictionary<int, BaseQuest>();
	/// <summary>
	/// Entries here are not removed when a quest ends, so they outlive the matching _startedQuests
	/// entries.
	/// </summary>
	private Dictionary<int, GameObject> _startedItems = new Dictionary<int, GameObject>();
	//-------------------------------------------------------------------------
	private NGUIDiaryController diaryController;

	//-------------------------------------------------------------------------
	public override void QuestHandlers( BaseQuest quest, bool addHandlers )
	{
		base.QuestHandlers( quest, addHandlers );

		if( addHandlers )
		{
			quest.onStartQuest += OnStartQuest;
			quest.onTimeoutQuest += OnTimeoutQuest;
			quest.onBreakQuest += OnBreakQuest;
			quest.onCompleteQuest += OnCompleteQuest;
		}
		else
		{
			quest.onStartQuest -= OnStartQuest;
			quest.onTimeoutQuest -= OnTimeoutQuest;
			quest.onBreakQuest -= OnBreakQuest;
			quest.onCompleteQuest -= OnCompleteQuest;
		}
	}

	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		return true;
	}

	//-------------------------------------------------------------------------
	public void RepositionTable()
	{
		if( _questItem != null )
		{
			_questItem.RepositionTable();
		}
	}

	//-------------------------------------------------------------------------
	protected override void OnStartQuest( BaseQuest quest )
	{
		GameObject goQuest = null;
		// The item recorded for a base quest is null, so a restart fills the diary and the panel again.
		if( !_startedItems.TryGetValue( quest.uid, out goQuest ) || goQuest == null )
		{
			diaryController = NGUIDiaryController.Instance;
			diaryController.Init(quest);
			
			NGUIQuestPanelController.Instance.Init(quest);

			_startedItems[quest.uid] = goQuest;
		}
		else
		{
			// Only reached when a non-null item was stored for this uid. That item is
			// reinitialized instead of the diary and panel.
			goQuest.GetComponent<QuestItem>().Init( quest );
		}
		_SetupPersonCustomer(quest.data.personCustomer);
		// A quest must end (timeout, break or complete) before the same uid starts again, because
		// Add throws on a duplicate key.
		_startedQuests.Add( quest.uid, quest );

		base.OnStartQuest( quest );

		NGUIPanelsController.Instance.ShowDiary();

		// showShopButton wins when both flags are set. With neither flag set, the button is left
		// as it is.
		if( quest.showShopButton )
		{
			GuiService.instance.guiManager.guiShopManager.guiShopButtonManager.Open(false);
		}
		else if( quest.hideShopButton )
		{
			GuiService.instance.guiManager.guiShopManager.guiShopButtonManager.Close(false);
		}
	}

	//-------------------------------------------------------------------------
	protected override void OnTimeoutQuest( BaseQuest quest )
	{
		// Quests not running here are ignored. This also stops a second end event for the same
		// quest from reaching the base handler.
		if( !_startedQuests.ContainsKey( quest.uid ) ) return;

		_startedQuests.Remove( quest.uid );

		base.OnTimeoutQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnBreakQuest( BaseQuest quest )
	{
		if( !_startedQuests.ContainsKey( quest.uid ) ) return;

		_startedQuests.Remove( quest.uid );

		base.OnBreakQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnCompleteQuest( BaseQuest quest )
	{
		if( !_startedQuests.ContainsKey( quest.uid ) ) return;

		_startedQuests.Remove( quest.uid );

		base.OnCompleteQuest( quest );

		// Runs only for a quest this renderer was tracking, and only after the base completion
		// handling.
		QuestsService.instance.baseQuestCustomer.NextBaseQuest();
	}

	//-------------------------------------------------------
	private void _SetupPersonCustomer(PersonCustomerTypes person)
	{
		spritePerson.spriteName = SPersonTypeToCustomer( person );
	}
	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.BaseQuestRenderer;
		
		base._Awake();

		if( !ContextService.dev ) return;
			
		QuestsService.instance.baseQuestRenderer = this;
	}
	
	public override void ServiceStageInit()
	{
		base.ServiceStageInit();

		QuestsService.instance.baseQuestRenderer = this;
	}

	public override void LinkStageInit()
	{
		base.LinkStageInit();
	}
//-------------------------------------------------------
	public static  string SPersonTypeToCustomer( PersonCustomerTypes type )
	{
		// Maps customer types to sprite names for spritePerson. GG and any type without its own
		// case share the gg sprite.
		switch( type )
		{
			case PersonCustomerTypes.Auntie:
			return "questStatistiC_grandma";

			case PersonCustomerTypes.Father:
			return "questStatistiC_father";

			case PersonCustomerTypes.GG:
			return "questStatistiC_gg";

			case PersonCustomerTypes.Giuzeppe:
			return "questStatistiC_guizeppe";

			case PersonCustomerTypes.Huan:
			return "questStatistiC_huan";

			case PersonCustomerTypes.Bond_James_Bond:
			return "questStatistiC_james";

			default:
			return "questStatistiC_gg";
		}
	}
	//-------------------------------------------------------------------------
}
