// Stand-in of the Unity engine (UnityEngine): Application (levels, quit, paths), AsyncOperation and WWW.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static int _loadedLevel;
		internal static string _loadedLevelName = "";
		internal static bool _quitCancelled;

		/// <summary>
		/// The last address given to OpenURL.
		/// </summary>
		public static string lastOpenedURL;

		public static int loadedLevel { get { return _loadedLevel; } }
		public static string loadedLevelName { get { return _loadedLevelName; } }
		public static bool isLoadingLevel { get { return World.pendingLevel != null; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		/// <summary>
		/// ./Data under the working directory, created on first use.
		/// </summary>
		public static string dataPath
		{
			get { return _Folder("Data"); }
		}

		/// <summary>
		/// ./Data/persistent under the working directory, created on first use.
		/// </summary>
		public static string persistentDataPath
		{
			get { return _Folder(Path.Combine("Data", "persistent")); }
		}

		private static string _Folder(string relative)
		{
			string path = Path.GetFullPath(relative);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		#region Levels

		/// <summary>
		/// The level loads at the end of the frame: objects not kept by DontDestroyOnLoad are destroyed, the scene's
		/// builder (if the host registered one) runs, then OnLevelWasLoaded is sent.
		/// </summary>
		public static void LoadLevel(int index)
		{
			World.RequestLevel(World.SceneName(index));
		}

		public static void LoadLevel(string name)
		{
			World.RequestLevel(name);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return World.RequestLevel(levelName);
		}

		#endregion

		#region Quit

		/// <summary>
		/// Sends OnApplicationQuit; unless a receiver calls CancelQuit, Host.quitRequested becomes true.
		/// </summary>
		public static void Quit()
		{
			_quitCancelled = false;
			World.SendToAll("OnApplicationQuit", null, false);
			if (!_quitCancelled) {
				Host.quitRequested = true;
			}
		}

		public static void CancelQuit()
		{
			_quitCancelled = true;
		}

		#endregion

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone
		{
			get { return _isDone; }
		}
	}

	/// <summary>
	/// Done at once: a file:// address of a missing file, or any other address (there is no network here), ends with an error.
	/// </summary>
	public sealed class WWW
	{
		private readonly string _error;

		public WWW(string url)
		{
			if (!url.StartsWith("file://")) {
				_error = "Could not resolve host: " + url;
			} else if (!File.Exists(url.Substring(7))) {
				_error = "Couldn't open file " + url.Substring(7);
			}
		}

		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return _error; }
		}
	}
}
