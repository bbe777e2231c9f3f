// Stand-in of the Unity engine (UnityEngine): Resources, TextAsset and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] _bytes = new byte[0];

		public string text
		{
			get { return Encoding.UTF8.GetString(_bytes); }
		}

		public override string ToString()
		{
			return text;
		}
	}

	/// <summary>
	/// A data file under a Resources folder (next to the program, or in the working directory) loads as a TextAsset.
	/// An engine asset, which is not written here, loads as a blank placeholder of the asked type named after it,
	/// unless the host registered an asset of that name (Host.RegisterAsset, Host.CreatePrefab).
	/// The same name and type give the same object again.
	/// </summary>
	public static class Resources
	{
		private static readonly string[] _audioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		private static readonly string[] _imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };

		internal static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object registered;
			if (World.assets.TryGetValue(path, out registered) && registered && type.IsInstanceOfType(registered)) {
				return registered;
			}
			string key = path + "|" + type.FullName;
			Object cached;
			if (_cache.TryGetValue(key, out cached) && cached) {
				return cached;
			}
			// A path with no file behind it gives a blank placeholder here, where Unity's
			// Resources.Load returns null for a missing resource.
			Object asset = _LoadFile(path, type) ?? _Placeholder(path, type);
			_cache[key] = asset;
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This frees nothing and is finished at once, while Unity's call unloads unused assets
			// over time.
			return new AsyncOperation { _isDone = true };
		}

		private static IEnumerable<string> _Roots()
		{
			yield return Path.Combine(AppContext.BaseDirectory, "Resources");
			yield return Path.GetFullPath("Resources");
		}

		private static string _FindFile(string path)
		{
			foreach (string root in _Roots()) {
				string full = Path.Combine(root, path);
				if (File.Exists(full)) {
					return full;
				}
				string folder = Path.GetDirectoryName(full);
				if (Directory.Exists(folder)) {
					// When several files share the name, the ordinally first one is taken whatever
					// type was asked for. A texture can therefore hide a text file of the same
					// name, which Unity, filtering by type, would find.
					string[] files = Directory.GetFiles(folder, Path.GetFileName(full) + ".*");
					if (files.Length > 0) {
						Array.Sort(files, StringComparer.Ordinal);
						return files[0];
					}
				}
			}
			return null;
		}

		private static Object _LoadFile(string path, Type type)
		{
			string file = _FindFile(path);
			if (file == null) {
				return null;
			}
			string extension = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(path);
			if (Array.IndexOf(_audioExtensions, extension) >= 0) {
				// Sound files are found but never read: the clip is a blank placeholder, unlike
				// Unity's imported clip.
				return type.IsAssignableFrom(typeof(AudioClip)) ? _Placeholder(path, typeof(AudioClip)) : null;
			}
			if (Array.IndexOf(_imageExtensions, extension) >= 0) {
				if (!type.IsAssignableFrom(typeof(Texture2D))) {
					return null;
				}
				Texture2D texture = new Texture2D(1, 1);
				texture.name = name;
				texture.LoadImage(File.ReadAllBytes(file));
				return texture;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) {
				return null;
			}
			TextAsset text = new TextAsset();
			text.name = name;
			text._bytes = File.ReadAllBytes(file);
			return text;
		}

		/// <summary>
		/// For an untyped load the name tells the kind: a prefab, a shader, a sound, else a prefab.
		/// </summary>
		private static Object _Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object)) {
				string lower = path.ToLowerInvariant();
				if (lower.Contains("prefab")) {
					type = typeof(GameObject);
				} else if (lower.Contains("shader")) {
					type = typeof(Shader);
				} else if (lower.Contains("sound") || lower.Contains("music") || lower.Contains("audio") || lower.Contains("sfx")) {
					type = typeof(AudioClip);
				} else {
					type = typeof(GameObject);
				}
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject prefab = Host.CreatePrefab(name, null, false);
				return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type) ?? prefab.AddComponent(type);
			}
			if (type == typeof(Shader)) {
				return Shader.Find(path);
			}
			if (type.IsAbstract) {
				return null;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}

	/// <summary>
	/// Kept in memory, read from persistentDataPath/PlayerPrefs.txt on first use and written there by Save,
	/// one "key<TAB>value" a line (tab, newline and backslash escaped).
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;

		private static string _File
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		private static Dictionary<string, string> _Values
		{
			get {
				if (_values == null) {
					_values = new Dictionary<string, string>();
					if (File.Exists(_File)) {
						foreach (string line in File.ReadAllLines(_File)) {
							string[] parts = line.Split('\t');
							if (parts.Length == 2) {
								_values[_Unescape(parts[0])] = _Unescape(parts[1]);
							}
						}
					}
				}
				return _values;
			}
		}

		internal static void Reset()
		{
			_values = new Dictionary<string, string>();
		}

		public static void SetString(string key, string value)
		{
			_Values[key] = value ?? "";
		}

		public static string GetString(string key)
		{
			string value;
			return _Values.TryGetValue(key, out value) ? value : "";
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in _Values) {
				text.Append(_Escape(pair.Key)).Append('\t').Append(_Escape(pair.Value)).Append('\n');
			}
			// Only this call writes the file; Unity also writes the preferences to disk when the
			// application quits.
			File.WriteAllText(_File, text.ToString());
		}

		private static string _Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string _Unescape(string s)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] == '\\' && i + 1 < s.Length) {
					char c = s[++i];
					result.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				} else {
					result.Append(s[i]);
				}
			}
			return result.ToString();
		}
	}
}
