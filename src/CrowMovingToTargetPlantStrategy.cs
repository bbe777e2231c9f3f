/*
 * Flies the crow to the plant of a ticket chosen by fruitAttackingPriority and marks that ticket
 * held. If the ticket closes during the flight, the strategy retargets to another ticket or stops.
 */
using UnityEngine;
using System.Collections.Generic;
using Service;

public class CrowMovingToTargetPlantStrategy : CrowMovingStrategy
{
	protected TicketManager _ticketManager;

	public CrowMovingToTargetPlantStrategy()
	{
	}
	
	#region implemented abstract members of PetStrategy
	
	public override PetStrategyTypes type { get { return PetStrategyTypes.CrowMovingToTargetPlant; } }
	
	protected override bool _Init()
	{
		crow = (this.pet as PetCrow);

		// _ticketManager is only assigned in _AddHandlers; _Init fails while it is null.
		if(_ticketManager == null) { return false; }

		crow.runtimeData.ticket = _ticketManager.GetTicketByPriority(crow.data.fruitAttackingPriority, true);
		if(crow.runtimeData.ticket == null)
		{
			return false;
		}
		// CloseTicketHandler matches this uid against closing tickets.
		crow.runtimeData.ticketUid = crow.runtimeData.ticket.uid;
		crow.runtimeData.ticket.hold = true;
		
		Vector3 targetPosition = crow.runtimeData.ticket.ownerState.ownerTransform.position + crow.data.targetPlantShift;
		// The takeoff clip plays first, and no landing clip plays at the end.
		return this.Init(new List<Vector3> {targetPosition}, false, true, crow.data.flyingSpeed); 
	}
	
	protected override void _AddHandlers()
	{
		base._AddHandlers();
		_ticketManager = GameService.instance.ticketManager;
		if(_ticketManager != null)
		{
			_ticketManager.onCloseTicket += CloseTicketHandler;
		}
	}
	
	protected override void _RemoveHandlers()
	{
		base._RemoveHandlers();
		if(_ticketManager != null)
		{
			_ticketManager.onCloseTicket -= CloseTicketHandler;
		}
	}

	private void CloseTicketHandler(Ticket ticket)
	{
		if(crow.runtimeData.ticketUid != ticket.uid)
		{
			return;
		}
		// _Stop clears the route so Init can take a new one; if that fails, the ticket fields go
		// back to their empty values before the strategy stops.
		_Stop();
		if(Init(crow)) //Try to get next target plant
		{
			_NextTarget();
		}
		else
		{
			crow.runtimeData.ticketUid = -1;
			crow.runtimeData.ticket = null;

			Stop();
		}
	}
	
	#endregion
	#region implemented abstract members of PetStrategy
	#endregion
}
