using UnityEngine;
using System.Collections;

using System.Collections;


/// <summary>
/// Writes the frame rate into the GUIText on the same object every frequency seconds.
/// </summary>
[RequireComponent(typeof(GUIText))]
public class FPSCounter : MonoBehaviour
{
    // Public members
    public float frequency = 0.5f;      // The update frequency of the fps

    // Properties
    public int FramesPerSec { get; protected set; }


    // MonoBehaviour functions

    // Use this for initialization
    void Start()
    {
        StartCoroutine(FPS());
    }

    // Privates

    private IEnumerator FPS()
    {
        // Infinite loop executed every "frenquency" secs.
        for (; ; )
        {
            // Update the FPS
            int lastFrameCount = Time.frameCount;
            // Real time is used so the rate stays correct when Time.timeScale changes.
            // WaitForSeconds itself runs on scaled time.
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            // For example, 30 frames in 0.5 s gives 60. A timeScale of 0 stalls the wait, so the
            // display stops updating.
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);

            // Display it
            gameObject.guiText.text = FramesPerSec.ToString() + " fps";
        }
    }
}
