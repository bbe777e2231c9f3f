using System.Threading;
using UnityEngine;

/// <summary>
/// Holds the mutex that marks a running game, and reports when the window switches between
/// full screen and windowed on its own (outside the options).
/// </summary>
public class WindowScript : MonoBehaviour
{
	private const string MUTEX_NAME = "WindowScript.GameRunning";

	public static WindowScript Instance;

	public delegate void UpdateScreenModeHandler();

	/// <summary>
	/// Fired after the profile's video options have taken the window's new mode.
	/// </summary>
	public event UpdateScreenModeHandler UpdateScreenModeEvent;

	private Mutex _mutex;
	private bool _ownsMutex;
	private bool _fullScreen;

	/// <summary>
	/// Lets a second game take the mutex; the first one to ask owns it.
	/// </summary>
	public void ReleaseMutex()
	{
		if (_ownsMutex)
		{
			_mutex.ReleaseMutex();
			_ownsMutex = false;
		}
	}

	private void Awake()
	{
		Instance = this;

		_mutex = new Mutex(true, MUTEX_NAME, out _ownsMutex);
		_fullScreen = Screen.fullScreen;
	}

	private void Update()
	{
		if (Screen.fullScreen == _fullScreen)
		{
			return;
		}

		_fullScreen = Screen.fullScreen;
		Service.GameService.instance.gameProgress.profile.options.videoOptions.fullScreen = _fullScreen;

		if (UpdateScreenModeEvent != null)
		{
			UpdateScreenModeEvent();
		}
	}

	private void OnDestroy()
	{
		ReleaseMutex();
	}
}
