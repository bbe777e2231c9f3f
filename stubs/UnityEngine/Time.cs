// Stand-in of the Unity engine (UnityEngine): Time, Input and Screen; the frame loop drives Time, the host or a test sets Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float _time;
		internal static float _deltaTime;
		internal static float _unscaledTime;
		internal static int _frameCount;
		private static float _timeScale = 1f;

		/// <summary>
		/// Game time: the sum of the steps' deltaTime times timeScale.
		/// </summary>
		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }

		/// <summary>
		/// The sum of the steps' deltaTime, whatever timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return _unscaledTime; } }
		public static int frameCount { get { return _frameCount; } }

		/// <summary>
		/// The game-time step of FixedUpdate.
		/// </summary>
		public static float fixedDeltaTime = 0.02f;

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = Math.Max(0f, value); }
		}

		internal static void Reset()
		{
			_time = _deltaTime = _unscaledTime = 0f;
			_frameCount = 0;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	/// <summary>
	/// The host or a test sets the state: mousePosition, SetKey, SetMouseButton, SetAxis.
	/// A key or button pressed or released since the last frame reads as Down or Up during the next frame.
	/// </summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _frameDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _frameUp = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Vector3 mousePosition = Vector3.zero;

		#region Setting the state

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key)) {
				_down.Add(key);
			} else if (!pressed && _held.Remove(key)) {
				_up.Add(key);
			}
		}

		public static void SetMouseButton(int button, bool pressed)
		{
			SetKey(KeyCode.Mouse0 + button, pressed);
		}

		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = value;
		}

		/// <summary>
		/// Called by the frame loop at the start of a frame: the presses since the last frame become this frame's Down and Up.
		/// </summary>
		internal static void BeginFrame()
		{
			_frameDown.Clear();
			_frameUp.Clear();
			_frameDown.UnionWith(_down);
			_frameUp.UnionWith(_up);
			_down.Clear();
			_up.Clear();
		}

		internal static void Reset()
		{
			_held.Clear();
			_down.Clear();
			_up.Clear();
			_frameDown.Clear();
			_frameUp.Clear();
			_axes.Clear();
			mousePosition = Vector3.zero;
		}

		#endregion

		#region Reading the state

		public static bool GetKey(KeyCode key)
		{
			return _held.Contains(key) || _frameDown.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _frameDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _frameUp.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(_KeyFromName(name));
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(_KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(_KeyFromName(name));
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return _axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool anyKeyDown
		{
			get { return _frameDown.Count > 0; }
		}

		/// <summary>
		/// Unity's key names: "a", "1", "escape", "return", "left shift", "f1", "mouse 0".
		/// </summary>
		private static KeyCode _KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.Length == 1 && char.IsDigit(n[0])) {
				return KeyCode.Alpha0 + (n[0] - '0');
			}
			if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1])) {
				return KeyCode.Keypad0 + (n[1] - '0');
			}
			if (n.StartsWith("mouse ")) {
				return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			}
			if (n == "enter") {
				return KeyCode.KeypadEnter;
			}
			string[] words = n.Split(' ');
			string joined = "";
			foreach (string w in words) {
				joined += w;
			}
			KeyCode key;
			if (Enum.TryParse(joined, true, out key)) {
				return key;
			}
			if (words.Length == 2 && Enum.TryParse(words[1] + words[0], true, out key)) {
				return key;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		#endregion
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		DoubleQuote = 34,
		Hash = 35,
		Dollar = 36,
		Ampersand = 38,
		Quote = 39,
		LeftParen = 40,
		RightParen = 41,
		Asterisk = 42,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58,
		Semicolon = 59,
		Less = 60,
		Equals = 61,
		Greater = 62,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Caret = 94,
		Underscore = 95,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		KeypadEquals = 272,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300,
		CapsLock = 301,
		ScrollLock = 302,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightApple = 309,
		RightCommand = 309,
		LeftApple = 310,
		LeftCommand = 310,
		LeftWindows = 311,
		RightWindows = 312,
		AltGr = 313,
		Help = 315,
		Print = 316,
		SysReq = 317,
		Break = 318,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	/// <summary>
	/// The window: 1024x768 until SetResolution; the display is 1920x1080.
	/// </summary>
	public static class Screen
	{
		private static int _width = 1024;
		private static int _height = 768;
		private static bool _fullScreen;

		public static bool showCursor = true;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }

		public static bool fullScreen
		{
			get { return _fullScreen; }
			set { _fullScreen = value; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = 1920, height = 1080 }; }
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			_width = width;
			_height = height;
			_fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			_width = 1024;
			_height = 768;
			_fullScreen = false;
			showCursor = true;
		}
	}
}
