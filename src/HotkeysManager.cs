using UnityEngine;

public class HotkeysManager : MonoBehaviour
{
    /// <summary>
    /// Set when Escape opens the exit dialog, cleared when the dialog is cancelled.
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
            // Mended: never set, so Escape with the dialog open asked to exit again.
            isExitDialogShown = true;
        }
        if(Input.GetKeyDown(KeyCode.Return) && UIFirstStartController.Instance != null)
            UIFirstStartController.Instance.OnCreate();
    }
    public void ExitDialogClosed()
    {
        isExitDialogShown = false;
    }
}
