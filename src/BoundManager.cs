using UnityEngine;

/// <summary>
/// Held by TutorialService; it carries no state of its own.
/// </summary>
public class BoundManager : MonoBehaviour
{
}
