/*
 * Owns every open ticket, each keyed by a uid that grows by one per open, and relays each ticket's
 * hold and unhold callbacks as its own events. For RepinFruitReady tickets it keeps a cache, built
 * on first use, of those not on hold. Opening, closing, holding and unholding keep that cache in
 * step, and loading a scene drops it so it is rebuilt from the loaded repository. Lookups by fruit
 * priority walk the cache and can fall back to a random ticket from it. The uid counter and
 * repository go through a memento on save and load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Service;
using UnityEngine;

public class TicketManager : EventDispatcher {

    public delegate void OpenTicketHandler(Ticket ticket);

    public delegate void CloseTicketHandler(Ticket ticket);

    public delegate void HoldTicketHandler(Ticket ticket);

    public delegate void UnholdTicketHandler(Ticket ticket);

    private const string INT32_LAST_UID = "_lastUid";

    private const string TICKET_REPOSITORY = "_ticketRepository";

    /// <summary>
    /// Holds the next uid to hand out. OpenTicket takes the current value and then increments it.
    /// </summary>
    private int _lastUid;

    private Dictionary<Int32, Ticket> _ticketRepository = new Dictionary<int, Ticket>();

    /// <summary>
    /// Null until first read through unholdedTickets, and null again after a scene load.
    /// </summary>
    private Dictionary<Int32, Ticket> _unholdedTickets;

    private event OpenTicketHandler _onOpenTicket;

    private event CloseTicketHandler _onCloseTicket;

    private event HoldTicketHandler _onHoldTicket;

    private event UnholdTicketHandler _onUnholdTicket;

    public OpenTicketHandler onOpenTicket
    {
        get { return this._onOpenTicket; }
        set { this._onOpenTicket = value; }
    }

    public CloseTicketHandler onCloseTicket
    {
        get { return this._onCloseTicket; }
        set { this._onCloseTicket = value; }
    }

    public UnholdTicketHandler onUnholdTicket
    {
        get { return this._onUnholdTicket; }
        set { this._onUnholdTicket = value; }
    }

    public HoldTicketHandler onHoldTicket
    {
        get { return this._onHoldTicket; }
        set { this._onHoldTicket = value; }
    }

    public Dictionary<Int32, Ticket> unholdedTickets
    {
        get
        {
            // On first access the cache is built from the repository, keeping non-null
            // RepinFruitReady tickets that are not on hold. After that it is returned as is and
            // changed only by the open, close, hold and unhold paths.
            if(this._unholdedTickets == null)
            {
                this._unholdedTickets = new Dictionary<int, Ticket>();
                foreach(Ticket ticket in this.tickets)
                {
                    if(ticket != null && !ticket.hold && ticket.type == TicketTypes.RepinFruitReady)
                    {
                        this._unholdedTickets.Add(ticket.uid, ticket);
                    }
                }
            }
            return this._unholdedTickets;
        }
    }

    public Dictionary<Int32, Ticket>.ValueCollection tickets
    {
        get { return this._ticketRepository.Values; }
    }

    public Ticket GetTicket(Int32 ticketUid)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown uid rather than
        // returning null.
        return this._ticketRepository[ticketUid];
    }

    public Int32 OpenTicket(TicketTypes type, IState state)
    {
        // With _lastUid at 5, the new ticket gets uid 5 and the counter becomes 6.
        Int32 uid = this._lastUid++;
        Ticket ticket = new Ticket(type, state, uid);

        this._AddHandlers(ticket);

        // This runs before the repository Add. If the cache is still null, the property builds it
        // without this ticket and then takes the Add. If it ran after the repository Add, the
        // build would already include the ticket and this Add would throw on a duplicate key.
        if(ticket.type == TicketTypes.RepinFruitReady)
        {
            this.unholdedTickets.Add(ticket.uid, ticket);
        }

        this._ticketRepository.Add(uid, ticket);

        this.FireOpenTicket(ticket);

        return uid;
    }

    public void CloseTicket(Int32 ticketUid)
    {
        Ticket ticket = this._ticketRepository[ticketUid];

        // Handlers are detached first, so later hold changes on this ticket object no longer reach
        // the manager's events.
        this._RemoveHandlers(ticket);

        this._ticketRepository.Remove(ticketUid);

        if(ticket.type == TicketTypes.RepinFruitReady)
        {
            this.unholdedTickets.Remove(ticket.uid);
        }

        this.FireCloseTicket(ticket);
    }

    public void ResolveTicket(Int32 ticketUid, AbstractState ownerState)
    {
        Ticket ticket = this._ticketRepository[ticketUid];
        // Only the owner state changes; an unknown uid throws, as in GetTicket.
        ticket.ownerState = ownerState;
    }

    /// <summary>
    /// Tries each fruit in list order and returns the first match. With no match or a null list, it
    /// returns a random cached ticket when rnd is true and the cache is not empty, and otherwise
    /// null. For example, a list [A, B] with only a B ticket cached returns that B ticket.
    /// </summary>
    public Ticket GetTicketByPriority(List<FruitTypes> priorityList, Boolean rnd = true)
    {
        if(priorityList != null)
        {
            foreach(FruitTypes fruit in priorityList)
            {
                Ticket ticket = this.GetTicketByType(fruit);

                if(ticket != null)
                {
                    return ticket;
                }
            }
        }

        if(rnd && this.unholdedTickets.Values.Count > 0)
        {
            // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
            // Count - 1.
            return this.unholdedTickets.Values.ElementAt(UnityEngine.Random.Range(0, this.unholdedTickets.Values.Count));
        }

        return null;
    }

    public Ticket GetTicketByType(FruitTypes fruit)
    {
        foreach(Ticket ticket in this.unholdedTickets.Values)
        {
            if(!ticket.hold && ticket.type == TicketTypes.RepinFruitReady)
            {
                // A GatherFruitState opens these tickets too; its plant is its state manager's.
                RepinFruitReadyState repin = ticket.ownerState as RepinFruitReadyState;
                Plant plant = repin != null ? repin.plant : (ticket.ownerState as GatherFruitState).stateManager.plant;

                // Returns the first match in the cache's enumeration order. With several tickets
                // for one fruit, this code does not fix which one comes back.
                if(plant.fruit == fruit)
                {
                    return ticket;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Call this once per ticket. A second call would make each hold or unhold fire the manager's
    /// event twice.
    /// </summary>
    private void _AddHandlers(Ticket ticket)
    {
        ticket.onHoldTicket += this.FireHoldTicket;
        ticket.onUnholdTicket += this.FireUnholdTicket;
    }

    private void _RemoveHandlers(Ticket ticket)
    {
        ticket.onHoldTicket -= this.FireHoldTicket;
        ticket.onUnholdTicket -= this.FireUnholdTicket;
    }

    private void FireOpenTicket(Ticket ticket)
    {
        this._DispatchEvent(this._onOpenTicket, new object[] { ticket }, "EnemyManager.OpenTicket");
    }

    private void FireCloseTicket(Ticket ticket)
    {
        this._DispatchEvent(this._onCloseTicket, new object[] { ticket }, "EnemyManager.CloseTicket");
    }

    private void FireHoldTicket(Ticket ticket)
    {
        if(ticket.type == TicketTypes.RepinFruitReady)
        {
            // Uses the property, so the cache is built first if it does not exist yet.
            this.unholdedTickets.Remove(ticket.uid);
        }

        this._DispatchEvent(this._onHoldTicket, new object[] { ticket }, "EnemyManager.HoldTicket");
    }

    private void FireUnholdTicket(Ticket ticket)
    {
        if(ticket.type == TicketTypes.RepinFruitReady)
        {
            // The ticket goes back into the cache of tickets not on hold before the unhold event
            // is relayed.
            this._unholdedTickets.Add(ticket.uid, ticket);
        }

        this._DispatchEvent(this._onUnholdTicket, new object[] { ticket }, "EnemyManager.UnholdTicket");
    }

    protected override void _OnLoadScene(MementoComponent mementoComponent)
    {
        base._OnLoadScene(mementoComponent);

        // Restoring the counter makes new uids continue from the saved value.
        this._lastUid = mementoComponent.GetFieldValue<int>(INT32_LAST_UID);
        // The cache is cleared here and rebuilt from the loaded repository on next access.
        this._ticketRepository = mementoComponent.GetFieldValue<Dictionary<int, Ticket>>(TICKET_REPOSITORY);
        this._unholdedTickets = null;

        // Tickets do not serialize their callbacks, so each loaded ticket needs its handlers
        // reattached to relay hold changes.
        foreach(Ticket ticket in this._ticketRepository.Values)
        {
            this._AddHandlers(ticket);
        }
    }

    protected override void _OnSaveScene(MementoComponent mementoComponent)
    {
        base._OnSaveScene(mementoComponent);

        // The keys here are the same ones _OnLoadScene reads back.
        mementoComponent.AddField(INT32_LAST_UID, this._lastUid);
        mementoComponent.AddField(TICKET_REPOSITORY, this._ticketRepository);
    }

    protected override void _Awake()
    {
        base._Awake();
        // Registers this instance as the game service's ticket manager when it wakes.
        GameService.instance.ticketManager = this;
    }
}
