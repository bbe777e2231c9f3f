/*
 * Holds a PotUsed ticket open while active: it opens one before the base activation and closes it
 * on deactivation. ForceComplete destroys the GameObject of the pot controller's child controller
 * before completing.
 */
using UnityEngine;
using Service;

public class PotUsedConditionState : ConditionState {

    private int _ticketUid;

    public override void Activate(){
        _ticketUid = GameService.instance.ticketManager.OpenTicket(TicketTypes.PotUsed, this);

        base.Activate();
    }

    public override void Deactivate(bool force){
        GameService.instance.ticketManager.CloseTicket(_ticketUid);
        
        base.Deactivate(force);
    }

    public override void ForceComplete() {
        Destroy(((actionController as PotActionController).childActionController as Component).gameObject);

        base.ForceComplete();
    }
}
