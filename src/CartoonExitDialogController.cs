/*
 * Shows and hides a modal exit confirmation for the cartoon scene. Showing it sets the
 * CartoonManager pause flag and hiding it clears the flag, so the Start call to Hide also unpauses
 * the cartoon.
 */
using UnityEngine;

public class CartoonExitDialogController : MonoBehaviour
{
	[SerializeField] private UIPanel  	panel;
	[SerializeField] private CartoonManager cartoonManager;
	
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one returned.
	/// </summary>
	public static CartoonExitDialogController Instance;
	
	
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
		cartoonManager.pause = true;
	}
	
	public void Hide()
	{
		panel.enabled = false;
		panel.gameObject.SetActiveRecursively(false);
		cartoonManager.pause = false;
	}
	
	public void Yes()
	{
		Service.GameService.instance.gameWorkflow._OnExit();
	}
	
	public void No()
	{
		Hide();
	}
}
