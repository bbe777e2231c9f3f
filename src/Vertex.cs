/*
 * Editor handle whose position is constrained by other vertices: x snaps to mirrorVertexX, y to
 * mirrorVertexY, and x is clamped between minMirrorVertexX and maxMirrorVertexX. When its position
 * changes, Update applies these constraints, flattens z to 0 and raises onUpdatePosition; vertices
 * that subscribed in Start re-check their own position, which their next Update then picks up and
 * broadcasts in turn.
 */
using Extensions;
using UnityEngine;
using System.Collections;

public class Vertex : MonoBehaviour {

    public delegate void UpdatePositionHandler();

    public Vertex mirrorVertexX;
    public Vertex mirrorVertexY;
    public Vertex minMirrorVertexX;
    public Vertex maxMirrorVertexX;
    public float radius = 5f;
    public Color color = Color.blue;
    private Vector3 _lastPosition = Vector3.zero;

    private event UpdatePositionHandler _onUpdatePosition;
    /// <summary>
    /// Exposes the event's delegate as a property so other components can subscribe with +=;
    /// assigning replaces every subscriber.
    /// </summary>
    public UpdatePositionHandler onUpdatePosition {
        get { return _onUpdatePosition; }
        set { _onUpdatePosition = value; }
    }

    void OnDrawGizmos() {
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, radius);
    }

    void OnUpdateMirrorPositionX() {
        // The four handlers are identical: each re-applies all constraints, not only the one tied
        // to the vertex that moved, and leaves _lastPosition stale so the next Update broadcasts.
        float x = 0f, y = 0f;
        _CheckPosition(out x, out y);
        transform.position = new Vector3(x, y, 0f);
    }

    void OnUpdateMirrorPositionY() {
        float x = 0f, y = 0f;
        _CheckPosition(out x, out y);
        transform.position = new Vector3(x, y, 0f);
    }

    void OnUpdateMinMirrorPositionX() {
        float x = 0f, y = 0f;
        _CheckPosition(out x, out y);
        transform.position = new Vector3(x, y, 0f);
    }

    void OnUpdateMaxMirrorPositionX() {
        float x = 0f, y = 0f;
        _CheckPosition(out x, out y);
        transform.position = new Vector3(x, y, 0f);
    }

    private void _CheckPosition(out float xOut, out float yOut) {
        float x = transform.position.x;
        float y = transform.position.y;
        // Clamping runs before mirroring, so a mirror wins over the limits: x 12.4 with max 10
        // becomes 10, a mirror at 10.3 keeps it since both round to 10, and a mirror at 11
        // replaces it with 11.
        if (maxMirrorVertexX != null) {
            if (x > maxMirrorVertexX.transform.position.x) {
                x = maxMirrorVertexX.transform.position.x;
            }
        }
        if (minMirrorVertexX != null) {
            if (x < minMirrorVertexX.transform.position.x) {
                x = minMirrorVertexX.transform.position.x;
            }
        }
        if (mirrorVertexX != null) {
            if (Mathf.RoundToInt(x) != Mathf.RoundToInt(mirrorVertexX.transform.position.x)) {
                x = mirrorVertexX.transform.position.x;
            }
        }
        if (mirrorVertexY != null) {
            if (Mathf.RoundToInt(y) != Mathf.RoundToInt(mirrorVertexY.transform.position.y)) {
                y = mirrorVertexY.transform.position.y;
            }
        }
        xOut = x;
        yOut = y;
    }

    void Awake() {
        _lastPosition = transform.position;
    }

    void Start() {
        if (minMirrorVertexX != null) {
            minMirrorVertexX.onUpdatePosition += OnUpdateMinMirrorPositionX;
        }
        if (maxMirrorVertexX != null) {
            maxMirrorVertexX.onUpdatePosition += OnUpdateMaxMirrorPositionX;
        }

        if (mirrorVertexX != null) {
            mirrorVertexX.onUpdatePosition += OnUpdateMirrorPositionX;
        }
        if (mirrorVertexY != null) {
            mirrorVertexY.onUpdatePosition += OnUpdateMirrorPositionY;
        }
        // The z of -1000 makes the first Update treat the position as changed, forcing an initial
        // constraint pass and broadcast.
        _lastPosition = Vector3.zero;
        _lastPosition.z = -1000f;
    }

    private IEnumerator _Init() {
        yield return null;
        _lastPosition = Vector3.zero;
        _lastPosition.z = -1000f;
    }

    void Update() {
        if (!_lastPosition.Compare(transform.position)) {
            var x = transform.position.x;
            var y = transform.position.y;
            _CheckPosition(out x, out y);
            _lastPosition = transform.position = new Vector3(x, y, 0f);
            if (_onUpdatePosition != null) {
                _onUpdatePosition();
            }
        }
    }
}
