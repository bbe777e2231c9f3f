using UnityEngine;

/// <summary>
/// The tutorial's helper character: its sprite, the replica bubble that carries the tutorial text,
/// and an OK button shown only for steps that ask for it.
/// </summary>
public class NPC : BaseBehaviour
{
	public GameObject spriteNPC;
	public NPCReplica replica;
	public GameObject okButton;

	/// <summary>
	/// Whether ShowButton leaves the OK button on; set per tutorial step.
	/// </summary>
	public bool showButton;

	/// <summary>
	/// True while the replica is placed beside the tutorial's target rather than beside the NPC.
	/// </summary>
	public bool relativePosition;

	/// <summary>
	/// Showing the NPC activates all its children, so the button is switched back to what the step
	/// asks for.
	/// </summary>
	public void ShowButton()
	{
		NGUITools.SetActive(okButton, showButton);
	}
}
