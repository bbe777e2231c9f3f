/*
 * Makes a GFieldItem follow a parent transform on the grid. Start or ComponentStageInit moves this
 * object's parent onto the item's position and sets the item's local position to its
 * templateBottomLeft. Each Update then copies the item's parent position onto the item and calls
 * NormalizePosition.
 */
using System;
using Service;
using UnityEngine;

public class GFieldPositonController : MonoBehaviour, IComponentStageInit
{
    public GFieldItem gFieldItem;

	public bool updatePosition;

    private Vector3 _previousPosition;

    public Vector3 peviousPosition {
        get { return _previousPosition; }
        set { _previousPosition = value; }
    }

    private Transform _cachedTransform;

    public Transform cachedTransform {
        get {
            if (_cachedTransform == null)
            {
                _cachedTransform = transform;
            }

            return _cachedTransform;
        }
    }

    void Awake() { }

    void Start() {
		InitContext();

        _previousPosition = gFieldItem.cachedTransform.parent.position;

        cachedTransform.parent.transform.position = gFieldItem.cachedTransform.position;
        gFieldItem.cachedTransform.localPosition = gFieldItem.templateBottomLeft;
    }

	/// <summary>
	/// Starts as ContextService.dev, so outside dev mode the play-mode Update does nothing until
	/// ComponentStageInit sets it.
	/// </summary>
	private bool _initComponent = ContextService.dev;
	public Vector3 baseOffset = Vector3.zero;

	void Update() {
		if (Application.isPlaying && !_initComponent)
		{
			return;
		}

        gFieldItem.cachedTransform.position = gFieldItem.cachedTransform.parent.position;
        gFieldItem.NormalizePosition(updatePosition);

        // The stored position changes only when the item has actually moved since the last frame.
        if (_previousPosition.Equals(gFieldItem.cachedTransform.position)) {
            return;
        }

        _previousPosition = gFieldItem.cachedTransform.position;
    }

    public void InitContext() {
		_InitContext();
    }

    public virtual void ComponentStageInit() {
        _initComponent = true;

        _previousPosition = gFieldItem.cachedTransform.parent.position;

        cachedTransform.parent.transform.position = gFieldItem.cachedTransform.position;
        gFieldItem.cachedTransform.localPosition = gFieldItem.templateBottomLeft;
	}

    protected virtual void _InitContext() {
        // Registers this component as a stage with ContextService; Start calls it through
        // InitContext.
        ContextService.instance.AddStage(this);
    }
}
