/*
 * Counts toward completion each time the multiaction state changes to the value in
 * data.multiactionStarted. It listens to the multiaction controller while its handlers are
 * attached.
 */
using Service;

public class MultiactionQuest : BaseQuest
{
	//-------------------------------------------------------------------------
	public MultiactionQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}
	//-------------------------------------------------------------------------
	protected override void _CustomHandlers( GameProgressEventDispatcher eventDispatcher, bool addHandlers )
	{
		if( addHandlers )
		{
			ActionsService.instance.multiactionController.onMultiactionChanged += OnMultiactionChanged;
		}
		else
		{
			ActionsService.instance.multiactionController.onMultiactionChanged -= OnMultiactionChanged;
		}
	}

	private void OnMultiactionChanged( bool oldValue, bool newValue )
	{
		if( !this._CheckStrickFlow() ) return;

		// With multiactionStarted true only switching on counts; with false only switching off
		// counts.
		if( newValue == data.multiactionStarted )
		{
			this.timesToCompleteCounter++;
			OnGameEvent( null );
		}
	}
}
