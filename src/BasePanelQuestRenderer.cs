/*
 * Shows the current base quest in a single panel. Starting a quest opens the panel and fills
 * basePanelQuestItem. A timeout, completion or break starts _AutoCloseBasePanel, which closes the
 * panel one frame later unless a new start has cleared _autoCloseBaseQuestPanel in the meantime.
 * The GUI manager is looked up on the first start.
 */
using System.Collections.Generic;
using System.Collections;

using Service;
using Util;

using UnityEngine;

[AddComponentMenu( "Quests/Renderers/BasePanelQuestRenderer" )]
public class BasePanelQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public BasePanelQuestItem basePanelQuestItem;
	private GuiBaseQuestManager _guiBaseQuestManager;
	//-------------------------------------------------------------------------
	private bool _autoCloseBaseQuestPanel;
	//-------------------------------------------------------------------------
	public override void QuestHandlers( BaseQuest quest, bool addHandlers )
	{
		base.QuestHandlers( quest, addHandlers );

		if( addHandlers )
		{
			quest.onStartQuest += OnStartQuest;
			quest.onTimeoutQuest += OnTimeoutQuest;
			quest.onCompleteQuest += OnCompleteQuest;
		}
		else
		{
			quest.onStartQuest -= OnStartQuest;
			quest.onTimeoutQuest -= OnTimeoutQuest;
			quest.onCompleteQuest -= OnCompleteQuest;
		}
	}

	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		return true;
	}

	//-------------------------------------------------------------------------
	protected override void OnStartQuest( BaseQuest quest )
	{
		if( _guiBaseQuestManager == null )
		{
			_guiBaseQuestManager = GuiService.instance.guiManager.guiBaseQuestManager;
		}

		if( !_guiBaseQuestManager.isOpened )
		{
			_guiBaseQuestManager.Open();
		}

		basePanelQuestItem.Init( quest );

		// Cancels any close still waiting on its frame, so a quest that starts right after the
		// previous one ends keeps the panel open.
		_autoCloseBaseQuestPanel = false;
		base.OnStartQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnTimeoutQuest( BaseQuest quest )
	{
		base.OnTimeoutQuest( quest );

		this.StartCoroutine( "_AutoCloseBasePanel" );
	}

	//-------------------------------------------------------------------------
	protected override void OnCompleteQuest( BaseQuest quest )
	{
		base.OnCompleteQuest( quest );
		this.StartCoroutine( "_AutoCloseBasePanel" );
	}

	//-------------------------------------------------------------------------
	protected override void OnBreakQuest( BaseQuest quest )
	{
		base.OnBreakQuest( quest );
		this.StartCoroutine( "_AutoCloseBasePanel" );
	}
		
	//-------------------------------------------------------------------------
	private IEnumerator _AutoCloseBasePanel()
	{
		// Set before the one-frame wait. OnStartQuest resets it, and the panel closes only if it
		// is still true after the wait.
		_autoCloseBaseQuestPanel = true;

		yield return null;

		if( _autoCloseBaseQuestPanel )
		{
			if( _guiBaseQuestManager != null )
			{
				_guiBaseQuestManager.Close();
			}
			else
			{
				// Reached when a quest ends before any quest started here, because the manager is
				// only fetched in OnStartQuest.
				Debug.LogError( "_guiBaseQuestManager is null" );
			}
		}
	}

	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.BasePanelQuestRenderer;

		base._Awake();

		// In dev the renderer registers here; otherwise ServiceStageInit registers it.
		if( !ContextService.dev ) return;

		QuestsService.instance.baseQuestPanelRenderer = this;
	}

	public override void ServiceStageInit ()
	{
		base.ServiceStageInit ();

		QuestsService.instance.baseQuestPanelRenderer = this;
	}
}
