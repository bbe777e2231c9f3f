/*
 * Shows a splash image read from a PNG file in a splash folder under the working directory. Each
 * Activate coroutine loads the file into a texture on splashPlane, sets a transparent shader, then
 * runs _ProcessSplash: the splash clip plays forward, a wait ends after the given time or on a
 * click, then the clip plays backwards. alive is true for that whole span. Awake must run first,
 * because it caches the clip name and length both fades use. If the file is missing, nothing is
 * shown and alive stays false.
 */
#region

using System.Collections;
using System.IO;
using UnityEngine;

#endregion

/// <summary>
/// animationSplash must have a clip set, since Awake reads its name and length.
/// </summary>
public class Splash : MonoBehaviour
{
    /// <summary>
    /// File names without extension, looked up in the splash folder by the two Activate methods.
    /// </summary>
    private const string DEV_SPLASH_SPRITE_NAME = "logo_2";
    private const string PRODUCER_SPLASH_SPRITE_NAME = "logo_1";
    public UISprite spriteSplash;
    public Animation animationSplash;
    public Renderer splashPlane;
    /// <summary>
    /// _length and _name cache the clip, so each fade knows which state to drive and how long to
    /// wait.
    /// </summary>
    private float _length;
    private string _name;
    /// <summary>
    /// Set by OnClick and cleared only when _BreakableWait ends; a click made during a fade stays
    /// pending and cuts the next wait short.
    /// </summary>
    private bool _skip;
    private bool _alive;

    /// <summary>
    /// string.Empty marks the path as not built yet.
    /// </summary>
    private string _path = string.Empty;

    /// <summary>
    /// True while a splash runs its fade-in, wait and fade-out.
    /// </summary>
    public bool alive
    {
        get { return _alive; }
    }

    /// <summary>
    /// Built once, on first read, from the working directory, so the
    /// folder is looked up next to the running program.
    /// </summary>
    public string path
    {
        get
        {
            if (_path == string.Empty)
            {
                // The trailing separator lets callers append a file name directly; a working
                // directory of /game gives /game/splash/.
                _path = Path.Combine(Directory.GetCurrentDirectory(), "splash") + Path.DirectorySeparatorChar;
            }

            return _path;
        }
    }

    /// <summary>
    /// Enables the animation even when the file is missing; in that case the coroutine ends at once
    /// and shows nothing.
    /// </summary>
    public IEnumerator ActivateDevSplash(float time)
    {
        animationSplash.enabled = true;
        string url = path + DEV_SPLASH_SPRITE_NAME + ".png";

        if (File.Exists(url))
        {
            // A 1x1 placeholder; LoadImage replaces it with the decoded PNG at its real size.
            Texture2D texture = new Texture2D(1, 1);
            var stream = new FileStream(url, FileMode.Open);
            var reader = new BinaryReader(stream);
            // Reads at most 10,000,000 bytes of the file.
            byte[] buffer = reader.ReadBytes(10000000);
            texture.LoadImage(buffer);
            splashPlane.material.mainTexture = texture;
            // Loaded by path from Resources; the as cast gives null if the asset is not a Shader.
            splashPlane.material.shader = Resources.Load("Shaders/Unlit - Transparent Colored") as Shader;

            // Finishes only after the whole fade-in, hold and fade-out.
            yield return StartCoroutine(_ProcessSplash(time));
        }
    }

    /// <summary>
    /// Same steps as ActivateDevSplash, using the producer logo file.
    /// </summary>
    public IEnumerator ActivateProducerSplash(float time)
    {
        animationSplash.enabled = true;
        string url = path + PRODUCER_SPLASH_SPRITE_NAME + ".png";

        if (File.Exists(url))
        {
            Texture2D texture = new Texture2D(1, 1);
            var stream = new FileStream(url, FileMode.Open);
            var reader = new BinaryReader(stream);
            byte[] buffer = reader.ReadBytes(10000000);
            texture.LoadImage(buffer);
            splashPlane.material.mainTexture = texture;
            splashPlane.material.shader = Resources.Load("Shaders/Unlit - Transparent Colored") as Shader;
            yield return StartCoroutine(_ProcessSplash(time));
        }
    }

    /// <summary>
    /// alive spans all three phases, so a caller can poll it to know when the splash is over.
    /// </summary>
    private IEnumerator _ProcessSplash(float time)
    {
        _alive = true;
        yield return StartCoroutine(_Fade(false));
        yield return StartCoroutine(_BreakableWait(time));
        yield return StartCoroutine(_Fade(true));
        _alive = false;
    }

    /// <summary>
    /// Checks only after yielding, so it lasts at least one frame even when time is zero.
    /// </summary>
    private IEnumerator _BreakableWait(float time)
    {
        float timeCounter = 0;

        while (true)
        {
            yield return null;
            // Uses scaled time: with Time.timeScale at 0, only a click ends the wait.
            timeCounter += Time.deltaTime;

            if (timeCounter >= time || _skip)
            {
                break;
            }
        }

        // Clears the click so it does not also skip a later wait.
        _skip = false;
    }

    private IEnumerator _Fade(bool fadeIn)
    {
        // Looks up the state by the clip name cached in Awake.
        AnimationState aState = animationSplash[_name];

        if (fadeIn)
        {
            // Runs the clip backwards from its end; with a 2 s clip, time goes from 2 down to 0
            // over 2 s.
            aState.speed = -1f;
            aState.time = _length;
        }
        else
        {
            // Runs forward from the start, so the first fade shows the clip in its normal
            // direction.
            aState.speed = 1f;
            aState.time = 0f;
        }

        // Waits the full clip length in both directions.
        yield return StartCoroutine(_ProcessFade(_length));
    }

    private IEnumerator _ProcessFade(float time)
    {
        // Play with no name starts the default clip, the same one whose state was set above.
        animationSplash.Play();
        // WaitForSeconds also uses scaled time, like _BreakableWait.
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Called by name as a message handler; it only sets a flag, which takes effect at the next
    /// wait check.
    /// </summary>
    private void OnClick()
    {
        _skip = true;
    }

    /// <summary>
    /// Must run before any Activate call, because both fades rely on the cached name and length.
    /// </summary>
    private void Awake()
    {
        _name = animationSplash.clip.name;
        _length = animationSplash.clip.length;
    }
}
