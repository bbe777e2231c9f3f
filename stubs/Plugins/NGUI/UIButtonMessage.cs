// Stand-in of NGUI (UI plug-in): UIButtonMessage, forwarding a click on its object to target.functionName.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// The pointer events a button can answer; the game's ColliderSound picks one of them.
	/// </summary>
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
	}

	public GameObject target;
	public string functionName;

	/// <summary>
	/// Calls functionName on the target, passing this object.
	/// </summary>
	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
