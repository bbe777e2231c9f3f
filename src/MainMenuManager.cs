/*
 * Forwards the OnExit message to the game workflow's Exit call.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour 
{
    private bool isFirstStart = false;
    void OnExit()
    {
        Service.GameService.instance.gameWorkflow.Exit();
    }
}
