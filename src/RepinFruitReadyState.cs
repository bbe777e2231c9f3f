/*
 * Composite state for a ripe fruit that is ready; while active it holds a ticket with the ticket
 * manager and marks itself as set in the tips controller's model. Activate opens the ticket and
 * sets the flag. Deactivate adds one to the plant's ripe counter, closes the ticket, clears the
 * flag and can reset the model's time scale. The ticket id is saved with the scene and resolved
 * again on load, and a forced completion moves on to stateAfterAte.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/States/Compose State/Working State 2")]
public class RepinFruitReadyState : ComposeState
{
	private const string INT32_TICKET_UID = "_ticketUid";

	public AbstractState stateAfterAte;
	public Plant plant;
	public bool resetTimeScaleByDeactivate;
	
	/// <summary>
	/// Ticket id from OpenTicket, kept until Deactivate closes it and saved across scene loads.
	/// </summary>
	private int _ticketUid;
	
	public override void Activate()
	{
		onActivateEffect = EffectTypes.None;
		
		this._ticketUid = GameService.instance.ticketManager.OpenTicket(TicketTypes.RepinFruitReady, this);
		
		if (this.sharedData != null && this.sharedData.tipsController != null && this.sharedData.tipsController.model != null)
		{
			this.sharedData.tipsController.model.SetValue(this, true);
		}
		
		base.Activate();
	}
	
	public override void Deactivate(bool force)
	{
		plant.ripeCounter++;

		GameService.instance.ticketManager.CloseTicket(this._ticketUid);

		if (this.sharedData != null && this.sharedData.tipsController != null && this.sharedData.tipsController.model != null)
		{
			GODataModel model = this.sharedData.tipsController.model;
			if (this.resetTimeScaleByDeactivate)
			{
				// Only when resetTimeScaleByDeactivate is set does the tips model's time go back
				// to normal speed.
				model.timeScale = 1f;
			}

			model.SetValue(this, false);
		}

		base.Deactivate(force);
	}
	
	public override void ForceComplete()
	{
		this.nextStateAfterForceComplete = this.stateAfterAte;
		base.ForceComplete();
	}

	protected override void _OnLoadScene(MementoComponent mementoComponent)
	{
		base._OnLoadScene(mementoComponent);
		
		// Reads back the id stored under the same key by _OnSaveScene, then binds that ticket to
		// this state again.
		this._ticketUid = mementoComponent.GetFieldValue<int>(INT32_TICKET_UID);

		GameService.instance.ticketManager.ResolveTicket(this._ticketUid, this);
	}

	protected override void _OnSaveScene(MementoComponent mementoComponent)
	{
		base._OnSaveScene(mementoComponent);

		mementoComponent.AddField(INT32_TICKET_UID, this._ticketUid);
	}

	protected override void _InitExtraStateType()
	{
		if (this.extraStateType == ExtraStateTypes.None)
		{
			this.extraStateType = ExtraStateTypes.RipeFruitReadyState;
		}
	}
}
