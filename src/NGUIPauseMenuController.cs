/*
 * Handles the pause menu buttons. Continue and settings switch panels through
 * NGUIPanelsController, hiding the others, while menu, level map and replay hand off to the game
 * workflow or the GUI manager.
 */
using UnityEngine;

/// <summary>
/// Pause menu buttons.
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
		Service.GameService.instance.gameWorkflow.OnMainMenu();
	}
	
	private void OnLevelMap()
	{
		Debug.Log("On Level Map");
		Service.GuiService.instance.guiManager.OnMap(gameObject);
	}
	
	private void OnSettings()
	{
		controller.ShowPanel(PanelType.OPTIONS);
	}
	
	private void OnReplay()
	{
		Debug.Log("On Replay");
		Service.GameService.instance.gameWorkflow.OnReplayRoof();
	}
}
