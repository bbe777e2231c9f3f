using UnityEngine;

/// <summary>
/// Pause menu buttons; Menu, Level Map and Replay only log.
/// </summary>
public class NGUIPauseMenuController : MonoBehaviour {
	
	[SerializeField] private NGUIPanelsController controller;
	
	private void OnContinue()
	{
		controller.ShowPanel(PanelType.MAIN);
	}

	private void OnMenu()
	{
		Debug.Log("On Menu");
	}
	
	private void OnLevelMap()
	{
		Debug.Log("On Level Map");
	}
	
	private void OnSettings()
	{
		controller.ShowPanel(PanelType.OPTIONS);
	}
	
	private void OnReplay()
	{
		Debug.Log("On Replay");
	}
}
