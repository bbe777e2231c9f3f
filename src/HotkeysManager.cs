/*
 * Checks keys every frame: Escape asks the game workflow to exit unless the exit-dialog flag is
 * set, and Return triggers creation on the first-start screen while that screen is active.
 */
using UnityEngine;

public class HotkeysManager : MonoBehaviour
{
    private bool isExitDialogShown = false;
    void OnEnable()
    {
        // The static cancel callback is added on enable and removed on disable.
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
        if(Input.GetKeyDown(KeyCode.Return) && UIFirstStartController.Instance != null && UIFirstStartController.Instance.gameObject.activeInHierarchy)
            UIFirstStartController.Instance.OnCreate();
    }
    public void ExitDialogClosed()
    {
        isExitDialogShown = false;
    }
}
