/*
 * Clicking this object asks the locations controller to load its named scene, passing itself
 * along, once it is unlocked.
 */
using UnityEngine;
public class Location : MonoBehaviour
{
    public string sceneName;
    public MouseDispatcher mouseDispatcher;
    public LocationsController locationController;
    public GameObject targetObject;
    private Vector3 localScale;
    /// <summary>
    /// Starts locked, so clicks do nothing until something sets this to false.
    /// </summary>
    public bool isLocked = true;

    private void OnMouseUpAsButton()
    {
        if (!isLocked)
        {
            locationController.LoadLocation(sceneName, this);
        }
    }
}
