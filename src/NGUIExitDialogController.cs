/*
 * Button handlers for an exit dialog. OK exits through the game workflow. Cancel closes the dialog
 * through the main menu controller and raises onCancel when a controller is assigned, and through
 * NGUIPanelsController otherwise.
 */
using UnityEngine;

public class NGUIExitDialogController : MonoBehaviour 
{
	public delegate void OnCancel();

	public static event OnCancel onCancel;
	
	[SerializeField] private UIMainMenuController uiMainMenuController;
	
	
	private void OnOkPressed()
	{
		Service.GameService.instance.gameWorkflow._OnExit();
	}
	
	private void OnCancelPressed()
	{
		if(uiMainMenuController!=null)
		{
			uiMainMenuController.HideExitWindow();
			onCancel();
		}
		else
		{
			NGUIPanelsController.Instance.HideExitMenu();
		}
	}
	
	private void OnMapCancelPressed()
	{
		NGUIMapExitDialogController.Instance.Hide();
	}
}
