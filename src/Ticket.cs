/*
 * A ticket carries a uid, a type, an owner state and a hold flag, and it raises a hold or unhold
 * callback whenever the hold flag is assigned. Only the uid, type and hold flag are written and
 * read under fixed keys. A deserialized ticket therefore has no owner state and no callbacks until
 * they are set again.
 */
using System.Runtime.Serialization;

public class Ticket : ISerializable {

	public delegate void HoldTicketHandler (Ticket ticket);
	public delegate void UnholdTicketHandler (Ticket ticket);

	private const string INT32_UID = "_uid";
	private const string TICKET_TYPE = "_type";
	private const string BOOL_HOLD = "_hold";
	
	private int           _uid;
	private TicketTypes   _type;
	private IState        _ownerState;
	private bool          _hold;
	
	private event HoldTicketHandler _onHoldTicket;
	private event UnholdTicketHandler _onUnholdTicket;
	
	public Ticket(TicketTypes type, IState ownerState, int uid) {
		this._type		  = type;
		this._ownerState  = ownerState;
		this._uid		  = uid;
	}
	
	/// <summary>
	/// Writing the field directly bypasses the hold property, so no callback fires during
	/// deserialization.
	/// </summary>
	public Ticket(SerializationInfo info, StreamingContext context) {
		this._uid	= info.GetInt32(INT32_UID);
		this._type   = (TicketTypes) info.GetValue(TICKET_TYPE, typeof(TicketTypes));
        this._hold	= info.GetBoolean(BOOL_HOLD);
	}
	
	/// <summary>
	/// Assigning through this property replaces the whole delegate. A += through it reads the
	/// delegate, combines it and writes it back.
	/// </summary>
	public HoldTicketHandler onHoldTicket {
		get { return this._onHoldTicket; }
		set { this._onHoldTicket = value; }
	}
	
	public UnholdTicketHandler onUnholdTicket {
		get { return this._onUnholdTicket; }
		set { this._onUnholdTicket = value; }
	}
	
	public int uid {
		get { return this._uid; }
	}
	
	public TicketTypes type {
		get { return this._type; }
	}
	
	public IState ownerState {
		get { return this._ownerState; }
		set { this._ownerState = value; }
	}
	
	public bool hold {
		get { return this._hold; }
		// Every assignment fires a callback, even when the value is unchanged: true fires the hold
		// callback and false fires the unhold callback.
		set { 
			this._hold = value;
			if(!this._hold)
				this.FireUnholdTicket(); 
			else
				this.FireHoldTicket();
		}
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext context) {
		info.AddValue(INT32_UID, this._uid);
		info.AddValue(TICKET_TYPE, this._type);
		info.AddValue(BOOL_HOLD, this._hold);
	}
	
	private void FireHoldTicket() {
		if(this._onHoldTicket != null)
			this._onHoldTicket(this);
	}
	
	private void FireUnholdTicket() {
		if(this._onUnholdTicket != null)
			this._onUnholdTicket(this);
	}

}
