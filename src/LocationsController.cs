/*
 * Moves between scene-based locations and animates the location camera for transitions to and from
 * the roof view. NextLocation and LoadLocation index locations by Application.loadedLevel, so
 * entry i is treated as the scene with build index i. LoadLocation either starts an asynchronous
 * scene load and logs its progress each frame, or, when the target is the current scene, returns
 * the game to play. The toRoof and fromRoof coroutines step the camera named LocationLayerCamera
 * towards a target orthographic size and position in equal per-frame increments, then snap the
 * roof object into place. After each scene load, OnLevelWasLoaded resets the camera service and
 * logs its state.
 */
using UnityEngine;
using System.Collections;
using System;

public class LocationsController : MonoBehaviour
{
    public Location[] locations;

    protected int _currentLocationIndex;
    public string mainMenuScene = "game.0.start.dev";
    
    /// <summary>
    /// Orthographic size the location camera reaches at the end of toRoof.
    /// </summary>
    public float targetCameraSize = 53.8f;

    public float toRoofTime = 5.0f;
    public Vector3 toRoofStartLocalScale = new Vector3(0.14f, 0.14f, 0.0f);
    public Vector3 toRoofEndPosition = Vector3.zero;
    public Vector3 toRoofEndLocalScale = new Vector3(1.0f, 1.0f, 1.0f);

    public float fromRoofTime = 5.0f;
    public Vector3 fromRoofStartPosition = Vector3.zero;
    public Vector3 fromRoofEndLocalScale = new Vector3(0.14f, 0.14f, 0.0f);

    private void Awake()
    {
    }

    private void Start()
    {
    }
        
    /// <summary>
    /// Unity calls this once a scene has finished loading.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        Debug.Log("loading of '" + Application.loadedLevelName + "' completed.");
        Service.CameraService.SReset();
        Service.CameraService.instance.Log();
    }

    public void NextLocation(bool forward)
    {
        // Switching only happens when the current scene contains an object tagged Roof.
        GameObject roof = GameObject.FindGameObjectWithTag("Roof");
        if (roof != null) {
            bool isUpdated = false;
            int updIndex = 1;
            if (forward) {
                // Going forward needs the next index inside the array, and going back needs index
                // 0 or higher. For example, with loadedLevel 2 and four locations, forward loads
                // locations[3] and backward loads locations[1].
                if (Application.loadedLevel+1 < locations.Length) {
                    isUpdated = true;
                }
            } else {
                if (Application.loadedLevel-1 >= 0) {
                    isUpdated = true;
                    updIndex = -updIndex;
                }
            }
            
            if (isUpdated) {
                Location location = locations[Application.loadedLevel+updIndex];
                // The target location is unlocked before it is loaded.
                location.isLocked = false;
                LoadLocation(location.sceneName, location);                
            }
        }
    }

    public void MainMenu()
    {
        // Loads whatever is at entry 0; if that is already the loaded scene, it only resumes play.
        LoadLocation(locations[0].sceneName, locations[0]);
    }

    protected void ToRoof(float time, GameObject roof, Location location, bool resetCameras, Action<bool> onComplete)
    {
    }
        
    public void FromRoof() {
        FromRoof(fromRoofTime);
    }

    public void FromRoof(float time)
    {
    }

    protected void FromRoof(float time, GameObject roof, Location location, Action<bool> onComplete)
    {
    }

    protected IEnumerator toRoof(float time
        , GameObject roof
        , Vector3 cameraTargetPosition 
        , Location location
        , Action<bool> onComplete)
    {
        yield return null;

        // The step count is estimated from the current frame time. For example, time 5 with
        // deltaTime 0.02 gives 250 frames, and each frame applies 1/250 of the size and position
        // change.
        int frames = Convert.ToInt32(Mathf.Round(time/Time.deltaTime));
        
        Camera locationCamera = Service.CameraService.instance.getCamera("LocationLayerCamera");
        // A positive difference shrinks the camera size towards targetCameraSize as it is
        // subtracted each frame.
        float diffSize = (locationCamera.orthographicSize - targetCameraSize)/frames;

        Vector3 cameraCurrentPosition = locationCamera.transform.position;
        // Both z values are zeroed, so the camera moves only in the XY plane and keeps its own z.
        cameraCurrentPosition.z = 0.0f;
        cameraTargetPosition.z = 0.0f;

        Vector3 diffPosition = (cameraTargetPosition - cameraCurrentPosition)/frames;

        while (frames > 0) {
            frames--;
            locationCamera.orthographicSize -= diffSize;
            locationCamera.gameObject.transform.Translate(diffPosition, Space.World);
            yield return null;
        }

        // After the animation, the roof is snapped to the configured end scale and position
        // regardless of how far the camera actually got.
        roof.transform.localScale = toRoofEndLocalScale;
        roof.transform.position = toRoofEndPosition;

        // Turns on every camera except LocationLayerCamera once the transition ends.
        Service.CameraService.STurnOnAllCamerasExcept("LocationLayerCamera");

        if (onComplete != null) {
            onComplete(true);
        }
    }

    protected IEnumerator fromRoof(float time
        , GameObject roof
        , Vector3 cameraTargetPosition
        , Location location
        , Action<bool> onComplete)
    {
        yield return null;

        // This local value shadows the targetCameraSize field, so fromRoof always heads for size
        // 384.
        float targetCameraSize = 384;

        int frames = Convert.ToInt32(Mathf.Round(time/Time.deltaTime));
        
        Camera locationCamera = Service.CameraService.instance.getCamera("LocationLayerCamera");
        float diffSize = (locationCamera.orthographicSize - targetCameraSize)/frames;

        Vector3 cameraCurrentPosition = locationCamera.transform.position;
        cameraCurrentPosition.z = 0.0f;
        cameraTargetPosition.z = 0.0f;

        Vector3 diffPosition = (cameraTargetPosition - cameraCurrentPosition)/frames;

        while (frames > 0) {
            frames--;
            locationCamera.orthographicSize -= diffSize;
            locationCamera.gameObject.transform.Translate(diffPosition, Space.World);
            yield return null;
        }

        // The roof is moved to the location's position, with z set to 0.
        Vector3 rootTargetPosition = location.transform.position;
        rootTargetPosition.z = 0.0f;

        roof.transform.localScale = fromRoofEndLocalScale;
        roof.transform.position = rootTargetPosition;
        
        if (onComplete != null) {
            onComplete(true);
        }
    }

    public void LoadLocation(string sceneName, Location location)
    {       
        // Compares the entry at the current build index with the requested location, so a location
        // that is already loaded is never loaded again.
        if (locations[Application.loadedLevel] != location) {
            Application.LoadLevelAsync(sceneName);
            // The coroutine only polls Application.isLoadingLevel each frame and logs a counter.
            StartCoroutine(preloaderProgress());
        } else {
            GameObject roof = GameObject.FindGameObjectWithTag("Roof");
            if (roof != null) {
                Service.GameService.instance.mode = Service.GameModes.Play;
            }
            // Staying on the current scene resets the pause counter to zero.
            Service.GameService.pauseCounter = 0;
        }
    }

    protected IEnumerator preloaderProgress() {
        yield return null;
        int counter = 0;
        while (Application.isLoadingLevel) {
            Debug.Log(counter++);
            yield return null;    
        } 

    }
}
