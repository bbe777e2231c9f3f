/*
 * Quest with no game-event handlers of its own. Its timeout calls Complete on the quest passed in,
 * so running out of time completes it.
 */
using Service;
using UnityEngine;

public class MessageQuest : BaseQuest
{
	//-------------------------------------------------------------------------
	public MessageQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}
	//-------------------------------------------------------------------------
	public override void Start()
	{
		base.Start();
	}

	protected override void _CustomHandlers( GameProgressEventDispatcher eventDispatcher, bool addHandlers )
	{
	}

	protected override void _FireTimeoutQuest( BaseQuest quest )
	{
		quest.Complete();
	}
}
