using UnityEngine;

/// <summary>
/// Marks an NGUI object whose Animation holds a clip named after AnimationType.Play, with the
/// UITweeners it drives on the same object.
/// </summary>
public class NGUIAnimation : MonoBehaviour
{
}
