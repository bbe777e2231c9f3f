/*
 * Drag-and-drop quest. While its handlers are attached it listens to GameService drag changes and
 * sets DraggingController.draggingQuest. Releasing a dragged item counts toward completion when
 * there is no target, or when the drop lands inside a box of data.targetPlaceSize centred on the
 * target found by tag. Arrows guide the drag when data.needArrow is set.
 */
using System;
using Service;
using UnityEngine;

public class DnDQuest : BaseQuest
{
	//-------------------------------------------------------------------------
	public DnDQuest( int uid, QuestDescriptorData data, QuestCustomerTypes customerType ) : base( uid, data, customerType )
	{
	}
	//-------------------------------------------------------------------------
	private TutorialController _cachedDnDTarget;
	public TutorialController dndTarget
	{
		get
		{
			// The target is looked up only until a search succeeds or fails. After a failed or
			// disabled search, _searchFailed stops further lookups. An empty tag name is replaced
			// with "DnDTarget" in data itself.
			if( _cachedDnDTarget == null && !_searchFailed )
			{
				if( !data.showTargets )
				{
					_searchFailed = true;
					return null;
				}

				if( String.IsNullOrEmpty( data.targetTagName ) )
				{
					data.targetTagName = "DnDTarget";
				}

				GameObject targetObject = GameObject.FindGameObjectWithTag( data.targetTagName );
				if( targetObject != null )
				{
					_cachedDnDTarget = targetObject.GetComponent<TutorialController>();
				}

				if( _cachedDnDTarget == null )
				{
					_searchFailed = true;
				}
			}

			return _cachedDnDTarget;
		}
	}
	//-------------------------------------------------------------------------
	protected override void _CustomHandlers( GameProgressEventDispatcher eventDispatcher, bool addHandlers )
	{
		if( addHandlers )
		{
			GameService.instance.onDnDChange += OnDnDChange;

			DraggingController.draggingQuest = true;
		}
		else
		{
			DraggingController.draggingQuest = false;

			GameService.instance.onDnDChange -= OnDnDChange;
		}
	}
	TutorialController _tc;
	bool _searchFailed;

	private void OnDnDChange( bool isDragging, TutorialController tc )
	{
		if( !this._CheckStrickFlow() ) return;

		if( isDragging )
		{
			// The dragged item is kept for the drop and for _CustomPrepareToStart.
			_tc = tc;
			if( data.needArrow )
			{
				_tc.HideArrow();
			}

			if( dndTarget == null )
			{
				return;
			}

			if( data.needArrow )
			{
				dndTarget.ShowArrow();
			}
		}
		else
		{
			if( dndTarget != null )
			{
				Vector3 dndPosition = _tc.cachedTransform.position;
				Vector3 targetPosition = dndTarget.cachedTransform.position;
				// z is zeroed so that only x and y decide whether the drop lies inside the target
				// box.
				dndPosition.z = 0;
				targetPosition.z = 0;
				if( !new Bounds( targetPosition, data.targetPlaceSize ).Contains( dndPosition ) )
				{
					if( data.needArrow )
					{
						_tc.ShowArrow();
						dndTarget.HideArrow();
					}

					return;
				}

				dndTarget.HideArrow();
			}

			this.timesToCompleteCounter++;
			OnGameEvent( null );
		}
	}

	public override void _CustomPrepareToStart()
	{
		if( !this._CheckStrickFlow() ) return;

		if( _tc == null || dndTarget == null )
		{
			return;
		}

		Vector2 dndPosition = _tc.cachedTransform.position;
		Vector2 targetPosition = dndTarget.cachedTransform.position;

		// Counts one in advance when the item already sits within 20 units of the target in both x
		// and y. If no drag has been seen yet, _tc is null and nothing is counted.
		if( new Bounds( targetPosition, new Vector3( 40, 40, 0 ) ).Contains( dndPosition ) )
		{
			this.timesToCompleteCounter++;
		}

		base._CustomPrepareToStart();
	}
}
