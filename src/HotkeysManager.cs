using UnityEngine;

public class HotkeysManager : MonoBehaviour
{
    /// <summary>
    /// Never set to true in this class, so Escape always triggers exit. Left so: Exit only shows
    /// dialogs that are already shown, and setting it here would keep Escape dead after the
    /// in-game, map or cartoon dialog is cancelled, since only the main menu's Cancel clears it.
    /// </summary>
    private bool isExitDialogShown = false;
    void OnEnable()
    {
        // Subscribed only while enabled so a disabled manager does not keep receiving cancel
        // callbacks.
        NGUIExitDialogController.onCancel += ExitDialogClosed;
    }
    void OnDisable()
    {
        NGUIExitDialogController.onCancel -= ExitDialogClosed;
    }
    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && !isExitDialogShown)
        {
            Service.GameService.instance.gameWorkflow.Exit();
        }
        if(Input.GetKeyDown(KeyCode.Return) && UIFirstStartController.Instance != null)
            UIFirstStartController.Instance.OnCreate();
    }
    public void ExitDialogClosed()
    {
        isExitDialogShown = false;
    }
}
