/*
 * At start, passes the tip and message dialog prefabs to the GUI factory, but only when both are
 * assigned; otherwise this component does nothing.
 */
using UnityEngine;

using Service;

[AddComponentMenu("Game/Guis/Gui Configurator")]
public class GuiConfigurator : MonoBehaviour
{
	public GameObject tipPrefab;
	public GameObject messageDialogPrefab;

	void Start ()
	{
		if (this.tipPrefab != null && this.messageDialogPrefab != null)
		{
			GuiService.instance.guiFactory.Init(new GameObject[]
			                                    {
				this.tipPrefab,
				this.messageDialogPrefab
			});
		}
	}
	
	void Update ()
	{
	}
}
