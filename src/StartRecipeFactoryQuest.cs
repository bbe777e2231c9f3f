/*
 * Counts each ProduceProduct event from a factory of the quest's lot factory type.
 */
using Service;
using UnityEngine;

public class StartRecipeFactoryQuest : BaseQuest
{
	public StartRecipeFactoryQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}

	public override void OnGameEvent( GameEvent gameEvent )
	{
		// gameEvent must not be null here, because its fields are read directly.
		if( gameEvent.lot.factoryType != data.lot.factoryType ) return;
		if( gameEvent.gameEventType != GameEventTypes.ProduceProduct ) return;

		this.timesToCompleteCounter++;
		base.OnGameEvent( gameEvent );
	}
}
