// Stand-in of the Unity engine (UnityEngine): Application (levels, quit, paths), AsyncOperation and WWW.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static int _loadedLevel;
		internal static string _loadedLevelName = "";
		internal static bool _quitCancelled;

		public static bool runInBackground = true;
		public static int targetFrameRate = -1;

		public static string lastOpenedURL;

		public static int loadedLevel { get { return _loadedLevel; } }
		public static string loadedLevelName { get { return _loadedLevelName; } }
		public static bool isLoadingLevel { get { return World.pendingLevel != null; } }
		public static int levelCount { get { return World.sceneNames.Count; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static string unityVersion { get { return "4.3.4f1"; } }
		public static string version { get { return "1.0"; } }

		public static RuntimePlatform platform
		{
			get {
				return Environment.OSVersion.Platform == PlatformID.Win32NT ? RuntimePlatform.WindowsPlayer
					: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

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

		public static string temporaryCachePath
		{
			get { return _Folder(Path.Combine("Data", "cache")); }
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

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return World.RequestLevel(World.SceneName(index));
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

		public static void ExternalCall(string functionName, params object[] args)
		{
		}
	}

	public enum SystemLanguage
	{
		English = 10,
		Russian = 30,
		Unknown = 42
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : 0.9f; } }
		public int priority;
		public bool allowSceneActivation = true;
	}

	/// <summary>
	/// Reads file:// addresses at once; other addresses end with an error, as there is no network here.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		private readonly string _url;
		private readonly byte[] _bytes;
		private readonly string _error;

		public WWW(string url)
		{
			_url = url;
			if (url.StartsWith("file://")) {
				string path = url.Substring(7);
				try {
					_bytes = File.ReadAllBytes(path);
				} catch (Exception e) {
					_error = "Couldn't open file " + path + ": " + e.Message;
				}
			} else {
				_error = "Could not resolve host: " + url;
			}
		}

		public string url { get { return _url; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return _error; } }
		public byte[] bytes { get { return _bytes ?? new byte[0]; } }
		public string text { get { return _bytes != null ? Encoding.UTF8.GetString(_bytes) : ""; } }

		public AudioClip audioClip
		{
			get { return GetAudioClip(false); }
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(_url);
			return clip;
		}

		public Texture2D texture
		{
			get {
				Texture2D texture = new Texture2D(1, 1);
				texture.name = Path.GetFileNameWithoutExtension(_url);
				if (_bytes != null) {
					texture.LoadImage(_bytes);
				}
				return texture;
			}
		}

		public void Dispose()
		{
		}
	}
}
