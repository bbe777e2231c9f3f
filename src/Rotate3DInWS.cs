/*
 * Holds a world rotation vector, hidden in the Inspector, that Start seeds from the transform's
 * Euler angles and that other code reads or writes through worldRotate.
 */
using UnityEngine;

public class Rotate3DInWS : MonoBehaviour
{
    public Transform axisVertex;
    public Vector3 lookAt;

    [SerializeField, HideInInspector]
    private Vector3 _worldRotate;

    public Vector3 worldRotate
    {
        get
        {
            return _worldRotate;
        }
        set
        {
            _worldRotate = value;
        }
    }

    void Start()
    {
        // Overwrites any serialized value with the rotation the object has when play starts.
        _worldRotate = transform.eulerAngles;
    }
}
