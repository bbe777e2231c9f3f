/*
 * Walks a character between a list of transforms on the main menu. Start subscribes to the
 * MovementController's arrival event, optionally reverses the list, places the character at the
 * first target and requests the first move; each arrival then requests the next target. Loop wraps
 * from the end back to the start, while PingPong turns around at either end.
 */
using System.Collections.Generic;
using UnityEngine;


public class MainmenuPersonController : MonoBehaviour 
{
	public MovementController	_movementController = null;
	public WalkModeDirection	_walkModeDirection;
	public WalkMode				_walkMode			= WalkMode.PingPong;

	/// <summary>
	/// With no list assigned, the list falls back to this object's own transform, so the character
	/// stays in place.
	/// </summary>
	public List<Transform>	_targets = null;

	/// <summary>
	/// Index of the next target to request, not of the one being walked to.
	/// </summary>
	public int _currentTargetIndex = 0;

	private int	_delta = +1;

	private Vector3 	_startPosition	= Vector3.zero;
	private bool		_handlersWereAdded;
	private bool		_inited;


	public MovementController movementController
	{
		get
		{
			if (_movementController == null)
			{
				_movementController = GetComponent<MovementController>();
			}

			return _movementController;
		}
	}

	public List<Transform> targets
	{
		get
		{
			if (_targets == null)
			{
				 _targets = new List<Transform>(1);
				 _targets.Add(transform);
			}

			return _targets;
		}
	}

	/// <summary>
	/// Read once, during _Init, and cached; after a Backward reversal it is the former last entry.
	/// </summary>
	public Vector3 startPosition
	{
		get
		{
			if (_inited == false)
			{
				_startPosition	= targets[_currentTargetIndex].position;
				_inited			= true;
			}

			return _startPosition;
		}
	}

	void	_Init()
	{
		_Handlers(true);

		switch (_walkModeDirection)
		{
			case WalkModeDirection.Backward:
			{
				targets.Reverse();
			}	break;
		}

		transform.position = startPosition;
	}

	private void	_Handlers(bool addHandlers)
	{
		// Prevents subscribing twice or unsubscribing when not subscribed.
		if (addHandlers == _handlersWereAdded)
			return;

		_handlersWereAdded	= addHandlers;

		if (addHandlers)
		{
			movementController.onArrived += new MovementController.ArrivedHandler(ArrivedHandler);
		}
		else
		{
			movementController.onArrived -= new MovementController.ArrivedHandler(ArrivedHandler);
		}
	}

    private void _NextTarget()
    {
        // inspect current walk mode
        switch (_walkMode)
        {
            // next target
            case WalkMode.Loop:
                {
                    if (_currentTargetIndex >= targets.Count)
                    {
                        _currentTargetIndex	= 0;
                    }
                } break;


            // change current target if we need
            case WalkMode.PingPong:
                {
                    // Trace with three targets: requests go to 0, 1, 2, then the index hits 3 and
                    // turns to 2 with delta -1, so 2 is requested again, then 1 and 0, and at -1
                    // it turns back to 0; each end is requested twice in a row, the repeat being a
                    // move to where the character already stands.
                    if (_delta > 0 && _currentTargetIndex >= targets.Count)
                    {
                        _currentTargetIndex	= (targets.Count - 1);
                        _delta				= -_delta;
                    }
                    else if (_delta < 0 && _currentTargetIndex < 0)
                    {
                        _currentTargetIndex	= 0;
                        _delta				= -_delta;
                    }
                } break;
        }

        // inspect current walk mode
        switch (_walkMode)
        {
            // change current target
            case WalkMode.Loop:
            // Any other walk mode requests nothing, so the character stops at its next arrival.
            case WalkMode.PingPong:
                {
                    // ask for next target after small delay
                    movementController.FireTargetChangedInTime(targets[_currentTargetIndex].position, 0.1f, "MainmenuPersonController._NextTarget");
                    _currentTargetIndex	+= _delta;
                } break;
        }
    }

	private void	ArrivedHandler()
	{
		_NextTarget();
	}

	private void	Start()
	{
		_Init();
		_NextTarget();
	}

	private void	OnDestroy()
	{
		_Handlers(false);
	}
}
