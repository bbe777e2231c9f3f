/*
 * Toggles one panel by enabling it and activating its object tree. Start hides it, so it appears
 * only after Show is called.
 */
using UnityEngine;

public class NGUIMapExitDialogController : MonoBehaviour
{
	[SerializeField] private UIPanel  	panel;
	
	public static NGUIMapExitDialogController Instance;
	
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start ()
	{
		Hide();
	}
	
	public void Show()
	{
		panel.enabled = true;
		panel.gameObject.SetActiveRecursively(true);
	}
	
	public void Hide()
	{
		panel.enabled = false;
		panel.gameObject.SetActiveRecursively(false);
	}
}
