/*
 * Counts each open or close of the UI type in data.uiType that matches data.uiOpen. It listens
 * through the progress event dispatcher entry for that type.
 */
using Service;
using UnityEngine;

public class UIOpenQuest : BaseQuest
{
	//-------------------------------------------------------------------------
	public UIOpenQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}
	//-------------------------------------------------------------------------
	protected override void _CustomHandlers( GameProgressEventDispatcher eventDispatcher, bool addHandlers )
	{
		if( addHandlers )
		{
			Service.GameService.instance.gameProgress.eventDispatcher[data.uiType] += OnOpen;
		}
		else
		{
			Service.GameService.instance.gameProgress.eventDispatcher[data.uiType] -= OnOpen;
		}
	}

	private void OnOpen( UITypes uiType, bool isOpened, bool isShown )
	{
		if( !this._CheckStrickFlow() ) return;

		// isShown plays no part here. For example, with uiOpen false only closing that UI counts.
		if( uiType == data.uiType && isOpened == data.uiOpen )
		{
			this.timesToCompleteCounter++;
			OnGameEvent( null );
		}
	}
}
