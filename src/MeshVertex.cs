/*
 * Keeps a gizmo-drawn handle pinned to a mirror Vertex: Start subscribes to the mirror's
 * onUpdatePosition to snap on each broadcast, and Update also snaps back whenever the handle
 * drifts from the mirror; with no mirror it only tracks its own position.
 */
using Extensions;
using UnityEngine;

public class MeshVertex : MonoBehaviour {

    public Vertex mirrorVertex;
    public float radius = 5f;
    public Color color = Color.red;
    private Vector3 _lastPosition = Vector3.zero;

    void OnDrawGizmos() {
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, radius);
    }

    void OnUpdateMirrorPosition() {
        _lastPosition = transform.position = mirrorVertex.transform.position;
    }

    void Awake() {
        _lastPosition = transform.position;
    }

    void Start() {
        if (mirrorVertex != null) {
            mirrorVertex.onUpdatePosition += OnUpdateMirrorPosition;
        }
    }

    void Update() {
        // A move that lands exactly on the mirror's position leaves _lastPosition unchanged.
        if (!_lastPosition.Compare(transform.position)) {
            if (mirrorVertex == null) {
                _lastPosition = transform.position;
            } else {
                if (!transform.position.Compare(mirrorVertex.transform.position)) {
                    _lastPosition = transform.position = mirrorVertex.transform.position;
                    return;
                }
            }
        } else {
            if (mirrorVertex != null && !transform.position.Compare(mirrorVertex.transform.position)) {
                transform.position = mirrorVertex.transform.position;
            }
        }
    }
}
