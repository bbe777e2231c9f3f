/*
 * Saves and loads player profiles and a small config file under Unity's persistent data path using
 * BinaryFormatter. One lazily created instance holds the formatter, the last profile name read
 * from the config, a first-launch flag and a cached list of profile names. LoadConfig must run
 * before LoadProfile(bool), because it sets the name and the flag that overload reads. Loaded
 * profiles go straight into GameService.instance.gameProgress.profile, and saving reads from
 * there.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Object = UnityEngine.Object;
using UnityEngine;

namespace Service
{
    public sealed class PercistanceService
	{
		private static string BASE_PATH = Application.persistentDataPath;
		private static string PROFILE_EXT = ".profile";
		private static string GAMEP_ROGRESS_PATH = BASE_PATH + "/game.dat";
		private static string CONFIG_PATH = BASE_PATH + "/config.dat";
		private static string PROFILES_PATH = BASE_PATH + "/profiles";
		/// <summary>
		/// The placeholder takes the profile name, so "alice" maps to BASE_PATH +
		/// "/profiles/alice.profile".
		/// </summary>
		private static string PROFILE_PATH = PROFILES_PATH + "/{0}" + PROFILE_EXT;
		private static int VERSION_ID = 0;

		#region Singleton

		public static PercistanceService instance
		{
			get
			{
				return Nested.__instance;
			}
		}

		/// <summary>
		/// The empty static constructor keeps the type from being marked beforefieldinit, so the
		/// instance is built on first access to instance.
		/// </summary>
		private sealed class Nested
		{
			static Nested()
			{
			}

			internal static readonly PercistanceService __instance = new PercistanceService();
		}

		#endregion

		/// <summary>
		/// Only lets deserialization resolve types from the assembly that holds Profile_ or from
		/// the core library. Arrays are judged by their element type and generics by every type
		/// argument, so List&lt;string&gt;[] passes. Delegates and types that cannot be resolved
		/// throw a SerializationException.
		/// </summary>
		private sealed class ProfileBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !_IsAllowed(type))
				{
					throw new SerializationException("[PercistanceService] type not allowed: " + typeName);
				}
				return type;
			}

			private static bool _IsAllowed(Type type)
			{
				if (type.IsArray)
				{
					return _IsAllowed(type.GetElementType());
				}
				if (typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType && !Array.TrueForAll(type.GetGenericArguments(), _IsAllowed))
				{
					return false;
				}
				return type.Assembly == typeof(Profile_).Assembly || type.Assembly == typeof(object).Assembly;
			}
		}

		/// <summary>
		/// Every Deserialize call in this class goes through this formatter, and so through the
		/// binder.
		/// </summary>
		private BinaryFormatter _formatter = new BinaryFormatter { Binder = new ProfileBinder() };
		private string _lastProfileName;
		private bool _firstLaunch = false;
		private PercistanceService()
		{
		}

		public bool firstLaunch
		{
			get
			{
				return _firstLaunch;
			}
		}

		private List<string> _cachedProfiles = null;
		/// <summary>
		/// The list is read once and reused until CreateProfile or DeleteProfile clears it. Files
		/// added any other way do not show until then.
		/// </summary>
		public List<string> profiles
		{
			get
			{
				if (_cachedProfiles == null)
				{
					_cachedProfiles = GetProfilesList();
				}

				return _cachedProfiles;
			}
		}

		/// <summary>
		/// Creates the folder if it is missing and scans only its top level. Names are returned
		/// without the extension, so "alice.profile" gives "alice".
		/// </summary>
		public List<string> GetProfilesList()
		{
			if (!Directory.Exists(PROFILES_PATH))
			{
				Directory.CreateDirectory(PROFILES_PATH);
			}

			string[] files = Directory.GetFiles(PROFILES_PATH, "*" + PROFILE_EXT, SearchOption.TopDirectoryOnly);
			List<string> res = new List<string>();
			if (files == null)
			{
				return res;
			}
			foreach (var item in files)
			{
				res.Add(Path.GetFileNameWithoutExtension(item));
			}

			return res;
		}

		public void LoadConfig(bool devMode)
		{
			if (devMode)
			{
				return;
			}

			try
			{
				FileStream file = new FileStream(CONFIG_PATH, FileMode.Open, FileAccess.Read);
				// If the stored object is not a string, the name becomes null.
				_lastProfileName = _formatter.Deserialize(file) as string;
				file.Close();
			}
			catch (Exception e)
			{
				// Any failure, such as no config file yet, marks a first launch. That makes
				// LoadProfile(bool) return false.
				_firstLaunch = true;
				return;
			}
		}

		/// <summary>
		/// Returns false only on a first launch. A missing or corrupt profile file is logged but
		/// still returns true, leaving the current profile as it was.
		/// </summary>
		public bool LoadProfile(bool devMode)
		{
			if (_firstLaunch)
			{
				return false;
			}
			if (devMode)
			{
				return true;
			}
			try
			{
				FileStream file = new FileStream(string.Format(PROFILE_PATH, _lastProfileName), FileMode.Open, FileAccess.Read);
				Profile_ profile = _formatter.Deserialize(file) as Profile_;
				GameService.instance.gameProgress.profile = profile;
				file.Close();
			}
			catch
			{
				Debug.Log("Файл поврежден");
				return true;
			}

			return true;
		}

		/// <summary>
		/// Returns true only if the file opens and deserializes. A result that is not a Profile_ is
		/// stored as null.
		/// </summary>
		public bool LoadProfile(string name)
		{
			try
			{
				FileStream file = new FileStream(string.Format(PROFILE_PATH, name), FileMode.Open, FileAccess.Read);
				GameService.instance.gameProgress.profile = _formatter.Deserialize(file) as Profile_;
				file.Close();
				return true;
			}
			catch
			{
				Debug.Log("NoFile");
			}

			return false;
		}

		/// <summary>
		/// Overwrites the file named after the profile's descriptor name. A DummyProfile is never
		/// written. Errors here are not caught.
		/// </summary>
		public bool SaveProfile(bool devMode)
		{
			if (devMode)
			{
				return true;
			}
			if (GameService.instance.gameProgress.profile is DummyProfile)
			{
				return false;
			}
			// The first profile is saved before anything lists the profiles and makes their folder.
			Directory.CreateDirectory(PROFILES_PATH);
			FileStream file = new FileStream(string.Format(PROFILE_PATH, GameService.instance.gameProgress.profile.descriptor.name), FileMode.Create, FileAccess.Write);
			_formatter.Serialize(file, GameService.instance.gameProgress.profile);
			Debug.Log("Save videoOptions.fullscreen: " + GameService.instance.gameProgress.profile.options.videoOptions.fullScreen.ToString());

			file.Flush();
			file.Close();
			return true;
		}

		/// <summary>
		/// Stores the current profile's name so the next LoadConfig finds it. Write errors are
		/// swallowed.
		/// </summary>
		public void SaveConfig(bool devMode)
		{
			if (devMode)
			{
				return;
			}
			if (GameService.instance.gameProgress.profile is DummyProfile)
			{
				return;
			}
			try
			{
				FileStream file = new FileStream(CONFIG_PATH, FileMode.Create, FileAccess.Write);
				_formatter.Serialize(file, GameService.instance.gameProgress.profile.descriptor.name);

				file.Flush();
				file.Close();
			}
			catch
			{
				// ignored
			}
		}

		/// <summary>
		/// The new profile keeps the current profile's video options. It is saved through
		/// ProfileService, and then the cached list is cleared.
		/// </summary>
		public void CreateProfile(string profileName)
		{
			Options options = GameService.instance.gameProgress.profile.options;
			GameService.instance.gameProgress.profile = GameService.instance.gameProgress.CreateProfile(profileName);
			GameService.instance.gameProgress.profile.options.videoOptions.Set(options.videoOptions);
			ProfileService.instance.SaveProfile(false);
			_cachedProfiles = null;
		}
		public void DeleteProfile(string profileName)
		{
			_cachedProfiles = null;
			File.Delete(string.Format(PROFILE_PATH, profileName));
		}

		public GameProgress_ LoadGameProgress()
		{
			return new GameProgress_();
		}

		/// <summary>
		/// Only -1 maps to the DummyProfile. Any other uid returns null.
		/// </summary>
		public Profile_ LoadProfile(int profileUid)
		{
			Profile_ profile = null;
			if (profileUid == -1)
			{
				profile = DummyProfile.instance;
			}

			return profile;
		}

		/// <summary>
		/// Writes nothing and always returns false. The same holds for SaveProfile(Profile_).
		/// </summary>
		public bool SaveGameProgress(GameProgress_ gameProgress)
		{
			return false;
		}

		public bool SaveProfile(Profile_ profile)
		{
			return false;
		}
	}
}
