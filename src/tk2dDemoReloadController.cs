using UnityEngine;

/// <summary>
/// Class which contains the command to reload the current level.
/// </summary>
[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
public class tk2dDemoReloadController : MonoBehaviour
{
	/// <summary>
	/// Reloads the active scene by index, discarding all runtime changes.
	/// </summary>
	private void Reload()
	{
		Application.LoadLevel(Application.loadedLevel);
	}
}
