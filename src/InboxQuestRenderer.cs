/*
 * Lists quests waiting in the inbox as pooled items in inboxTable. OnInboxQuest takes an item from
 * the recycler, fills it, and records the quest and item by uid. Starting the quest, or either
 * kind of timeout, frees the item and drops both records. Any of these events for a quest not in
 * the inbox is ignored.
 */
using System.Collections.Generic;

using UnityEngine;
using Service;
using Util;

[AddComponentMenu("Quests/Renderers/InboxQuestRenderer")]
public class InboxQuestRenderer : QuestRenderer
{
	//-------------------------------------------------------------------------
	public UITable inboxTable;
	//-------------------------------------------------------------------------
	private Dictionary<int, BaseQuest> _inboxQuests = new Dictionary<int, BaseQuest>();
	private Dictionary<int, GameObject> _inboxItems = new Dictionary<int, GameObject>();
	//-------------------------------------------------------------------------
	public override void QuestHandlers( BaseQuest quest, bool addHandlers )
	{
		base.QuestHandlers( quest, addHandlers );

		if( addHandlers )
		{
			quest.onInboxQuest += OnInboxQuest;
			quest.onStartQuest += OnStartQuest;
			quest.onInboxTimeoutQuest += OnTimeoutInboxQuest;
			quest.onTimeoutQuest += OnTimeoutQuest;
		}
		else
		{
			quest.onInboxQuest -= OnInboxQuest;
			quest.onStartQuest -= OnStartQuest;
			quest.onInboxTimeoutQuest -= OnTimeoutInboxQuest;
			quest.onTimeoutQuest -= OnTimeoutQuest;
		}
	}

	//-------------------------------------------------------------------------
	public override bool CanRender()
	{
		return true;
	}

	//-------------------------------------------------------------------------
	protected override void OnInboxQuest( BaseQuest quest )
	{
		GameObject goQuest = _recyclerBoxes.nextFree;
		goQuest.transform.parent = inboxTable.transform;
		// Add throws if the same uid arrives in the inbox twice without leaving it in between.
		goQuest.GetComponent<InboxQuestItem>().Init( quest );

		_inboxQuests.Add( quest.uid, quest );
		_inboxItems.Add( quest.uid, goQuest );
		// Asks the table to lay out its children again so the new item is included.
		inboxTable.repositionNow = true;

		base.OnInboxQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void OnStartQuest( BaseQuest quest )
	{
		if( !_inboxQuests.ContainsKey( quest.uid ) ) return;

		_inboxQuests.Remove( quest.uid );
			
		// The item is freed before its record is removed, because the lookup needs the entry.
		_recyclerBoxes.FreeObject( _inboxItems[quest.uid] );
		_inboxItems.Remove( quest.uid );

		base.OnStartQuest( quest );
	}

	protected override void OnTimeoutInboxQuest( BaseQuest quest )
	{
		if( !_inboxQuests.ContainsKey( quest.uid ) ) return;

		_inboxQuests.Remove( quest.uid );

		_recyclerBoxes.FreeObject( _inboxItems[quest.uid] );
		_inboxItems.Remove( quest.uid );

		base.OnTimeoutInboxQuest( quest );
	}

	protected override void OnTimeoutQuest( BaseQuest quest )
	{
		if( !_inboxQuests.ContainsKey( quest.uid ) ) return;

		_inboxQuests.Remove( quest.uid );
		_recyclerBoxes.FreeObject( _inboxItems[quest.uid] );
		_inboxItems.Remove( quest.uid );

		base.OnTimeoutQuest( quest );
	}

	//-------------------------------------------------------------------------
	protected override void _Awake()
	{
		_questRendererType = QuestRendererTypes.InboxQuestRenderer;

		base._Awake();

		// Inbox items come from this pool of the inbox item prefab and return to it when a quest
		// leaves the inbox.
		_recyclerBoxes = new ObjectRecycler( Resources.Load( "inbox.quest.item.prefab" ) as GameObject );
	}
}
