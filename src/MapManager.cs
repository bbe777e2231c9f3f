/*
 * Forwards the OnPlay message to the game workflow's Play call.
 */
using UnityEngine;

public class MapManager : MonoBehaviour
{
    void OnPlay()
    {
        Service.GameService.instance.gameWorkflow.Play();
    }
}
