/*
 * Holds inspector links to the roof object and the seed, tool and basket box controllers.
 */
using UnityEngine;

[AddComponentMenu("Game/Guis/Gui Dispatcher")]
public class GuiDispatcher : MonoBehaviour
{
	public GameObject roof;
	public BoxActionController seedBox;
	public BoxActionController toolBox;
	public BoxActionController basketBox;
}
