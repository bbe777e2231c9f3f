/*
 * Movable that jumps straight to its drag target on each allowed update, keeps z equal to y, and
 * reports every move to the grid field controller.
 */
using UnityEngine;

public class Dragable : Movable
{
	public GFieldItem _gFieldItem;
	
	public Dragable ()
	{
		
	}
	
	protected override MovementController _GetMovementController ()
	{
		return gameObject.GetComponent<DraggingController> ();
	}

	protected override void _DoAllowedUpdate ()
	{
		Vector3 iP = cachedTransform.position;
		Vector3 tP = _target;
		Vector3 lP = cachedTransform.localPosition;
		
		// Copying y into z makes the move carry the y change in z too: from (1,2,5) toward (4,6,0)
		// the step is (3,4,4).
		iP.z = iP.y;
		tP.z = tP.y;
		lP.z = lP.y;
		
		cachedTransform.localPosition = lP;
		
		Vector3 d = (tP - iP);
		
		_targetUpdated = false;
		cachedTransform.Translate (d, Space.World);

		if (_gFieldItem != null && Service.GFieldService.instance.gFieldController != null) {
			// outOfGField becomes true whenever the grid controller refuses the move.
			_gFieldItem.outOfGField = !Service.GFieldService.instance.gFieldController.MoveItem (iP, tP, _gFieldItem);
		}
		_movementController.OnArrived ();
	}

	protected override void _Awake ()
	{
		base._Awake ();

		// The grid item is looked up both here and in LinkStageInit, so both ways of starting up
		// find it.
		if (_gFieldItem == null) {
			_gFieldItem = GetComponent<GFieldItem> ();
		}
	}

	public override void LinkStageInit ()
	{
		base.LinkStageInit ();
		
		if (_gFieldItem == null) {
			_gFieldItem = GetComponent<GFieldItem> ();
		}
	}
}
