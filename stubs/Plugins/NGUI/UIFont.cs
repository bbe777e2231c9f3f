// Stand-in of NGUI (UI plug-in): UIFont, a bitmap font a label prints with.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
